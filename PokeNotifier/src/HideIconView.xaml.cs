/*
 * Shows a red delete icon, aligned to the right on a white background, and hides the card when
 * tapped. The tap handler first broadcasts a "Hide" message carrying the card id, with the card as
 * sender. It then asks the card to hide itself through the backend.
 */
using System;
using FormsPlugin.Iconize;
using Xamarin.Forms;

namespace PokeNotifier
{
    public class HideIconView : ContentView
    {

        PokeCard card;
        public HideIconView(PokeCard card)
        {
            this.card = card;
            BackgroundColor = Color.White;
            var iconImg = new IconImage
            {
               Icon = "typcn-delete",
               IconSize = 20,
               IconColor = (Color)App.Instance.Resources["redPrimary"],
               HorizontalOptions = LayoutOptions.End,
            };
            var content = new StackLayout()
            {
                Spacing = 0,
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Start,
                Children = {iconImg}
            };

            Content = content;

            // The recognizer is attached to the StackLayout, not the icon, so a tap anywhere in
            // the padded area counts.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
            Content.GestureRecognizers.Add(tapGestureRecognizer);
        }
        
        void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            // The message goes out before deleteCard starts. deleteCard is async void, so this
            // handler does not wait for the backend hide to finish.
            MessagingCenter.Send(card, "Hide", card.id);
            card.deleteCard();
        }
    }
}
