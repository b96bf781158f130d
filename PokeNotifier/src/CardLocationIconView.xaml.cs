/*
 * Shows a location-arrow icon on the card footer background; tapping it opens a modal
 * NotifierDetailXaml page for the stored card. The constructor saves the card, then calls
 * changeToIcon, which builds the IconImage, makes it the content and attaches the tap handler. The
 * handler reads the card field when a tap happens.
 */
using System;
using PokeNotifier.AppResources;
using Xamarin.Forms;
using FormsPlugin.Iconize;

namespace PokeNotifier
{
    public class CardLocationIconView : ContentView
    {

        PokeCard card;
        IconImage iconImg;
        public CardLocationIconView(PokeCard card)
        {
            BackgroundColor = StyleKit.CardFooterBackgroundColor;
            this.card = card;

            // The resource lookup is cast straight to Color, so the "asphaltPrimary" key must
            // exist in the app resources and hold a Color.
            changeToIcon("typcn-location-arrow", (Color)App.Instance.Resources["asphaltPrimary"]);
        }

        TapGestureRecognizer tapGestureRecognizer;

        void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            NotifierDetailXaml detail = new NotifierDetailXaml(card);
            Navigation.PushModalAsync(detail);
        }

        /// <summary>
        /// Each call replaces the content with a new icon and a new recognizer. An earlier
        /// recognizer stays attached only to the earlier icon, which is no longer shown.
        /// </summary>
        void changeToIcon(string icon, Color color) {
            iconImg = new IconImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IconSize = 20,
                IconColor = color,
                Icon = icon,
            };

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;

            Content = iconImg;
            Content.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
