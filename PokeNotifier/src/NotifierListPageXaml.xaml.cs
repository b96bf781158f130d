/*
 * Builds a scrollable page of gym and lure cards loaded asynchronously from App.ParseManager,
 * drops the cards whose ids are hidden, and puts a location label above the cards and an ad footer
 * below them. A "Hide" message carrying a card id removes that card from both the card list and
 * the layout. The handler is kept in the hide field so it can be unsubscribed when the page
 * disappears and subscribed again when it reappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PokeNotifier.AppResources;
using PokeNotifier.Helpers;
using Xamarin.Forms;

namespace PokeNotifier
{
    public partial class NotifierListPageXaml : ContentPage
    {
        public List<PokeCard> pokeCards;
        PokeCardList cards;
        public StackLayout stackLayout;
        Action<PokeCard, string> hide;

        /// <summary>
        /// NotifierListPageXaml Constructor
        /// </summary>
        public NotifierListPageXaml()
        {
            InitializeComponent();
            // getData is async void, so the constructor returns and sets Title before the cards
            // arrive.
            getData();
            Title = AppResources.AppResources.homeActivitiesButton;
        }

        /// <summary>
        /// Get gyms and lures from server to list
        /// </summary>
        public async void getData()
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.Loading(AppResources.AppResources.notiLoading);

                pokeCards = await App.ParseManager.RefreshGymsAndLuresDataAsync();

                var hiddenIds = await App.ParseManager.GetHiddenIds();

                foreach (var objectId in hiddenIds)
                {
                    try
                    {
                        // Single throws when the id matches no card or more than one card, and the
                        // catch then leaves the list unchanged.
                        pokeCards.Remove(pokeCards.Single(s => s.id == objectId));
                    }
                    catch
                    {
                        //ignored
                    }
                }

                cards = new PokeCardList(pokeCards);

                var location = new Label
                    {Text = AppResources.AppResources.notiInfoLabel + "~ " + Settings.ActiveLocation, FontSize = 13, HeightRequest = 16, HorizontalTextAlignment = TextAlignment.Center};



                //pokelist
                stackLayout = new StackLayout
                {
                    Spacing = 5,
                    Padding = new Thickness(5),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };


                // The label stays at child 0, so the card at index i sits at child i + 1, which
                // the hide handler relies on.
                stackLayout.Children.Add(location);

                var layout = new StackLayout();
                var adMobFooter = new AdMobView { HeightRequest = 60, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Fill };
                layout.Children.Add(adMobFooter);

                //add cards
                foreach (var card in cards)
                {
                    stackLayout.Children.Add(new ShadowCardView(card));
                }

                //overviewlayout
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Children = { stackLayout, layout }
                    }
                };

                // The "Hide" subscription is made only after the cards are built, it is removed
                // in OnDisappearing and made again in OnAppearing.
                hide = (sender, arg) =>
                {
                    // The position in cards.Cards is found before removal so the same slot can be
                    // removed from stackLayout. For cards [A, B, C], hiding B gives index 1, and
                    // child 2 is removed.
                    var index = cards.Cards.Select((c, i) => new { PokeCard = c, Index = i }).Where(x => x.PokeCard.id == arg).Select(x => x.Index).FirstOrDefault();
                    var card = cards.Cards.Where(itm => itm.id == arg).FirstOrDefault();
                    // An id that is no longer in the list (a card already removed) removes nothing.
                    if (card == null) return;

                    try
                    {
                        cards.Cards.Remove(card);
                        // Both branches remove child index + 1; index 0 gives child 1.
                        if (index == 0)
                        {
                            stackLayout.Children.RemoveAt(1);
                        }
                        else
                        {
                            stackLayout.Children.RemoveAt(index + 1);
                        }
                    }
                    catch
                    {

                    }
                };
                // The handler is subscribed only once the layout and cards exist, so a message
                // cannot arrive before stackLayout is built.
                MessagingCenter.Subscribe(this, "Hide", hide);

                Acr.UserDialogs.UserDialogs.Instance.ShowSuccess(AppResources.AppResources.notiDialogLoaded, 2000);
            }
            catch (Exception)
            {
                // If loading fails before the handler is assigned, hide stays null and OnAppearing
                // subscribes nothing.
                Acr.UserDialogs.UserDialogs.Instance.ShowError(AppResources.AppResources.notiDialogError, 2000);
            }

        }

        /// <summary>
        /// Unsubscribe from MessagingCenter
        /// </summary>
        protected override async void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<PokeCard, string>(this, "Hide");
        }

        /// <summary>
        /// Back from the card details (a modal page), subscribe to "Hide" again
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Unsubscribing first keeps repeated appearances from registering the handler twice.
            if (hide != null)
            {
                MessagingCenter.Unsubscribe<PokeCard, string>(this, "Hide");
                MessagingCenter.Subscribe(this, "Hide", hide);
            }
        }
    }
}
