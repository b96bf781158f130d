using System.Collections;
using System.Collections.Generic;

namespace PokeNotifier
{
    /// <summary>
    /// The cards of the activity feed, in the order they are shown.
    /// </summary>
    public class PokeCardList : IEnumerable<PokeCard>
    {
        public PokeCardList(List<PokeCard> cards)
        {
            Cards = cards;
        }

        public List<PokeCard> Cards { get; set; }

        public IEnumerator<PokeCard> GetEnumerator()
        {
            return Cards.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
