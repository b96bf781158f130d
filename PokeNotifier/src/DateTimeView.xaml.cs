/*
 * Builds one horizontal row of small grey text for a card. It shows a calendar icon with the due
 * date, a 10-unit transparent gap, and then an icon and label that depend on the status. Lures
 * show a clock and the minutes left; every other status shows a group icon and the number of
 * trainers going.
 */
using System;
using Xamarin.Forms;
using PokeNotifier.AppResources;
using FormsPlugin.Iconize;

namespace PokeNotifier
{
    public class DateTimeView : ContentView
    {

        public DateTimeView(PokeCard card)
        {
            // One Style instance is shared by both labels in the row. Each Set call appends a
            // setter to the same style and returns it, which lets the calls chain.
            Style labelStyle = new Style(typeof(Label))
                .Set(Label.FontSizeProperty, 10)
                .Set(Label.TextColorProperty, StyleKit.MediumGrey)
                .Set(VerticalOptionsProperty, LayoutOptions.Center);

            var lureIcon = new IconImage()
            {
                IconColor = StyleKit.MediumGrey,
                IconSize = 16
            };
            
            Label departureLabel = null;
            if (card.Status == CardStatus.Lure)
            {
                lureIcon.Icon = "typcn-time";
                // The minute count is joined to a localized suffix with a space; for example, 15
                // gives "15 " followed by the minLeft resource text.
                departureLabel = new Label()
                {
                    Text = card.DurationInMinutes + " " + AppResources.AppResources.minLeft,
                    Style = labelStyle
                };
            }
            else
            {
                lureIcon.Icon = "typcn-group";
                // Only counts above one take the plural text. For example, 2 gives "2" plus
                // TrainersGoing, while both 1 and 0 use the singular TrainerGoing.
                String trainerWord = card.UsersGoing > 1? " " + AppResources.AppResources.TrainersGoing  : " " + AppResources.AppResources.TrainerGoing;
                departureLabel = new Label()
                {
                    Text = card.UsersGoing + trainerWord,
                    Style = labelStyle
                };
            }


            // The date label formats DueDate with the "g" pattern, which is the current culture's
            // short date followed by its short time.
            var content = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 22,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new IconImage()
                    {
                        IconColor = StyleKit.MediumGrey,
                        Icon = "typcn-calendar", 
                        IconSize = 16,
                    },
                    new Label()
                    {
                        Text = card.DueDate.ToString("g"),
                        Style = labelStyle
                    },
                    new BoxView(){
                        Color = Color.Transparent,
                        WidthRequest = 10
                    },
                    lureIcon,
                    departureLabel,                    
                }
            };
            Content = content;
        }
    }
}
