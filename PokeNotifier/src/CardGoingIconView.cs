/*
 * Footer icon on a card that lets the viewer toggle whether they are going to the card's lure or
 * gym. The owner name comes from the lure when the status is Lure, otherwise from the gym. The
 * owner gets a grey icon with no tap handler. Anyone else gets an icon chosen by an async server
 * check. Each tap flips userGoing, swaps the icon, shows a toast and hands the new state to
 * card.addGoingUser.
 */
using FormsPlugin.Iconize;
using System;
using PokeNotifier.AppResources;
using Xamarin.Forms;
using Acr.UserDialogs;
namespace PokeNotifier
{
    public class CardGoingIconView : ContentView
    {
        PokeCard card;
        IconImage iconImg;
        TapGestureRecognizer tapGestureRecognizer;
        /// <summary>
        /// Set from the server by checkIfAlreadyGoing, then flipped locally on every tap.
        /// </summary>
        bool userGoing;
        public CardGoingIconView(PokeCard card)
        {
            BackgroundColor = StyleKit.CardFooterBackgroundColor;
            this.card = card;
            string userName = card.Status == CardStatus.Lure ? card.lure.userName : card.gym.userName;
            if(userName == App.ParseManager.user.username)
            {
                setIconToDisabled();
            }else
            {
                checkIfAlreadyGoing();

            }

        }
        /// <summary>
        /// The constructor does not await this, so the view has no content and cannot be tapped
        /// until isAlreadyGoing returns.
        /// </summary>
        async void checkIfAlreadyGoing()
        {
            userGoing = await App.ParseManager.isAlreadyGoing(card.id);
            if (!userGoing)
            {
                changeToIcon("typcn-user-add", StyleKit.Status.CompletedColor);
            }
            else
            {
                changeToIcon("typcn-user-delete", (Color)App.Instance.Resources["redPrimary"]);

            }

        }
        void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {


            
            // The state is flipped first, so the toast and addGoingUser both receive the new
            // value: true means the user has just joined.
            if (!userGoing)
            {
                userGoing = true;
                changeToIcon("typcn-user-delete", (Color)App.Instance.Resources["redPrimary"]);
            }

            else
            {
                userGoing = false;
                changeToIcon("typcn-user-add", StyleKit.Status.CompletedColor);

            }

             showToast(userGoing);
            card.addGoingUser(userGoing);
        }

        void setIconToDisabled()
        {
            iconImg = new IconImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IconSize = 20,
                IconColor = Color.Gray,
                Icon = "typcn-user-delete"

            };
            Content = iconImg;
        }
        void changeToIcon(string icon, Color color)
        {
            iconImg = new IconImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IconSize = 20,
                IconColor = color,
                Icon = icon

            };
            Content = iconImg;
            // Each change builds a new icon with its own recognizer. The replaced icon leaves the
            // view together with its handler, so one tap fires only once.
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;

            Content.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void showToast(bool going)
        {
            string userName = card.Status == CardStatus.Lure ? card.lure.userName : card.gym.userName;
            // Joining names the card's owner, while leaving shows only the LeftGroup text.
            string toastMessage = going ? AppResources.AppResources.JoinedGroup + " " + userName + " !" : AppResources.AppResources.LeftGroup;

            UserDialogs.Instance.Toast(toastMessage, TimeSpan.FromSeconds(2));



        }
    }
}
