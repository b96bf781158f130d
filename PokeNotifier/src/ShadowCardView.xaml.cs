/*
 * Assembles one full card as a grid laid over a stretched shadow image. The grid has a 4-unit
 * status bar down the left, the details and hide icon in a 70-high top row, and action icons in a
 * 30-high footer row. The status decides the footer: lures get location and like icons. Other
 * statuses put a going icon first, which shifts location and like one column right and moves the
 * hide icon from column 2 to column 3.
 */
using Xamarin.Forms;

namespace PokeNotifier
{
    public class ShadowCardView : ContentView
    {
        public ShadowCardView(PokeCard card)
        {
            // With 1-unit row and column spacing on a transparent background, thin gaps appear
            // between the cells.
            var cardView = new Grid
            {
                Padding = new Thickness(0, 1, 1, 1),
                RowSpacing = 1,
                ColumnSpacing = 1,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition {Height = new GridLength(70, GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength(30, GridUnitType.Absolute)}
                },
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(4, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }        
                }
            };

            if (card.Status == CardStatus.Lure)
            {
                // Add(view, left, right, top, bottom) spans columns left to right-1 and rows top
                // to bottom-1. Here the status bar covers column 0 in both rows, and the details
                // cover columns 1 and 2 in the top row.
                cardView.Children.Add(new CardStatusView(card), 0, 1, 0, 2);
                cardView.Children.Add(new CardDetailsView(card), 1, 3, 0, 1);
                // In the lure layout the hide icon shares column 2 of the top row with the details
                // view.
                cardView.Children.Add(new HideIconView(card), 2, 0);
                cardView.Children.Add(new CardLocationIconView(card),1, 1);                
                cardView.Children.Add(new CardLikeIconView(card),2, 1);
            }
            else
            {
                cardView.Children.Add(new CardStatusView(card), 0, 1, 0, 2);
                cardView.Children.Add(new CardDetailsView(card), 1, 3, 0, 1);
                cardView.Children.Add(new HideIconView(card), 3, 0);
                cardView.Children.Add(new CardGoingIconView(card), 1, 1);               
                cardView.Children.Add(new CardLocationIconView(card), 2, 1);
                cardView.Children.Add(new CardLikeIconView(card),3, 1);
            }

            var relative = new RelativeLayout();
            relative.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The fixed 125 height is what both constraint sets below measure against as
            // parent.Height.
            relative.HeightRequest = 125;
            relative.Padding = new Thickness(0);

            // The shadow image is stretched by Aspect.Fill across the whole layout, from 0,0 to
            // the full parent width and height.
            relative.Children.Add(new Image
            {
                Source = StyleKit.Icons.Shadow0240,
                Aspect = Aspect.Fill,                
            }, Constraint.Constant(0), Constraint.Constant(0),
                                 Constraint.RelativeToParent(parent => parent.Width),
                                 Constraint.RelativeToParent(parent => parent.Height));

            // The card is inset 10 from the left and top and made 15 narrower than the parent. For
            // example, with a 300-wide parent it spans x 10 to 295, and it takes the full parent
            // height starting at y 10.
            relative.Children.Add(cardView, Constraint.Constant(10), Constraint.Constant(10),
                                 Constraint.RelativeToParent(parent => parent.Width - 15),
                                 Constraint.RelativeToParent(parent => parent.Height));

            Content = relative;
        }
    }
}
