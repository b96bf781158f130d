/*
 * Contract for setting the app locale and reporting the current culture.
 */
using System.Globalization;

namespace PokeNotifier
{
	public interface ILocalize
	{
		void SetLocale ();

		CultureInfo GetCurrentCultureInfo ();
	}
}
