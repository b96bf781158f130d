/*
 * Draws a small footer item: a 10 by 10 image from the given file source beside a 9-point bold
 * label. The pair is padded by 5 on every side and centred vertically on the card footer
 * background colour.
 */
using Xamarin.Forms;

namespace PokeNotifier
{
    public class IconLabelView : ContentView
    {
        public IconLabelView(FileImageSource source, string text)
        {
            BackgroundColor = StyleKit.CardFooterBackgroundColor;
            var label = new Label()
            {
                Text = text,
                FontSize = 9,
                FontAttributes = FontAttributes.Bold,
                TextColor = StyleKit.LightTextColor
            };

            var content = new StackLayout()
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new Image()
                    {
                        // The height and width are only requests, so the image is laid out in a 10
                        // by 10 box whatever its file's own size.
                        Source = source,
                        HeightRequest = 10,
                        WidthRequest = 10
                    },
                    label,
                }
            };

            Content = content;
        }
    }
}
