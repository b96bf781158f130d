/*
 * Fills its whole area with one colour chosen from the card's status: the lure colour for lures
 * and the gym colour for gyms.
 */
using Xamarin.Forms;

namespace PokeNotifier
{
    public class CardStatusView : ContentView
    {
        public CardStatusView(PokeCard card)
        {
            var colorView = new BoxView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            switch (card.Status)
            {
                case CardStatus.Lure:
                    colorView.BackgroundColor = Constants.lureColor;
                    break;
                
                case CardStatus.Gym:
                    colorView.BackgroundColor = Constants.myGymColor;
                    break;

                // Any other status value falls back to the unresolved colour, so a bar is drawn
                // for every status.
                default:
                    colorView.BackgroundColor = StyleKit.Status.UnresolvedColor;
                    break;
            }

            Content = colorView;
        }
    }
}
