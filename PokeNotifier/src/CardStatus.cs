/*
 * Marks a card's kind; the detail page treats Lure apart from every other value.
 */
namespace PokeNotifier
{
    public enum CardStatus
    {
        Alert,
        Completed,
        Unresolved,
        Lure,
        Gym,
    }
}
