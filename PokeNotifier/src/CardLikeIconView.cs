/*
 * Footer like button on a card for a lure or gym. The constructor takes the owner from the lure or
 * the gym depending on the card status. The owner sees a grey thumbs-down icon that cannot be
 * tapped. Other users get an icon picked once the async isAlreadyLiked check returns. Every tap
 * inverts isLiked, redraws the icon with a fresh tap recognizer, shows a toast naming the owner
 * and passes the new state to card.updateLike.
 */
using FormsPlugin.Iconize;
using System;
using Acr.UserDialogs;
using PokeNotifier.AppResources;
using Xamarin.Forms;
namespace PokeNotifier
{
    public class CardLikeIconView : ContentView
    {
        PokeCard card;
        IconImage iconImg;
        TapGestureRecognizer tapGestureRecognizer;
        /// <summary>
        /// Starts from the server answer and is afterwards kept only locally, flipped on each tap.
        /// </summary>
        bool isLiked;
        public CardLikeIconView(PokeCard card)
        {
            this.card = card;
            BackgroundColor = StyleKit.CardFooterBackgroundColor;
            string userName = card.Status == CardStatus.Lure ? card.lure.userName : card.gym.userName; 
            // Check if tapped user is not owner of post
            if (userName == App.ParseManager.user.username)
            {
                setIconToDisabled();
               
            }else
            {
                checkIfAlreadyLiked();
            }

        }
    
        /// <summary>
        /// This runs without being awaited, so the view stays empty and untappable until the server
        /// answers.
        /// </summary>
        async void checkIfAlreadyLiked()
        {
          isLiked =  await App.ParseManager.isAlreadyLiked(card.id);
          if (!isLiked)
          {
            changeToIcon("typcn-thumbs-up", Color.Green);
          }else
          {
            changeToIcon("typcn-thumbs-down",(Color)App.Instance.Resources["redPrimary"]);
            
          }
        }
        void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {

            // A thumbs-up icon means "not liked yet"; once liked, the icon turns into a red
            // thumbs-down that undoes the like.
            if (!isLiked)
            {
                isLiked = true;
                changeToIcon("typcn-thumbs-down", (Color)App.Instance.Resources["redPrimary"]);
            }
            
            else
            {
                isLiked = false;
                changeToIcon("typcn-thumbs-up", Color.Green);

            }
            showToast(isLiked);

            // Add to Liked table in database and update the like counter in card
            card.updateLike(isLiked);
        }
        void setIconToDisabled()
        {
            iconImg = new IconImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IconSize = 20,
                IconColor = Color.Gray,
                Icon = "typcn-thumbs-down"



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
            // The recognizer is created before the icon becomes Content, but it is only attached
            // afterwards, to the new icon, so the old icon's handler leaves with it.
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
            Content = iconImg;

            Content.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void showToast(bool like)
        {
            string userName = card.Status == CardStatus.Lure ? card.lure.userName : card.gym.userName; 
            // Both messages append the owner name, so liking and unliking each name the post's
            // owner.
            string toastMessage = like ? AppResources.AppResources.YouLiked + " " + userName : AppResources.AppResources.DeletedLiked + " " + userName;

            UserDialogs.Instance.Toast(toastMessage, TimeSpan.FromSeconds(2));

        }

    }
}
