/*
 * Builds the white text block of a card: the card's title, its description and a date/time row
 * from DateTimeView. The three are stacked with no spacing and a 10-unit left pad, and centred
 * vertically in the space the block is given.
 */
using Xamarin.Forms;

namespace PokeNotifier
{
    public class CardDetailsView : ContentView
    {

        public CardDetailsView(PokeCard card)
        {
            BackgroundColor = Color.White;

            // Title is assigned as FormattedText, so any spans and styles carried by the card's
            // FormattedString are kept. The label only supplies the base size and colour.
            var titleLabel = new Label
            {
                FormattedText = card.Title,
                FontSize = 16,
                TextColor = StyleKit.LightTextColor,
            };

            // Description is a plain string, shown as one unstyled span.
            var descLabel = new Label
            {
                FormattedText = card.Description,
                FontSize = 12,
                TextColor = StyleKit.LightTextColor
            };

            var content = new StackLayout()
            {
                Spacing = 0,
                Padding = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    titleLabel,
                    descLabel,
                    new DateTimeView(card)
                }
            };

            Content = content;
        }
    }
}
