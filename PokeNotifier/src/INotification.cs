/*
 * Contract for anything that can turn itself into a PokeCard.
 */
namespace PokeNotifier
{
	public interface INotification
	{
		PokeCard makePokeCard ();
	}
}
