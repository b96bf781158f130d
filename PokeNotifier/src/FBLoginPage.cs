using System;
using Xamarin.Forms;

namespace PokeNotifier
{
    public class FBLoginPage : ContentPage
    {
        /// <summary>
        /// Passed as sender to both events; it is null unless assigned first.
        /// </summary>
        public static object sender;

        public FBLoginPage()
        {


        }
        // Attach our event to this class.
        public static event EventHandler LoginSucceeded;
        public static event EventHandler LoginCancelled;

        /// <summary>
        /// Raises the static LoginSucceeded event, whose handlers stay attached across page
        /// instances until removed.
        /// </summary>
        public static void LoginSuccess()
        {
            // When we want to fire the event, we call the EventHandler 
            // and pass in the sender and an EvenArg - not passing in anything, since we 
            // don't use it's content.
            LoginSucceeded(sender, EventArgs.Empty);
        }
        /// <summary>
        /// Raises the static LoginCancelled event with EventArgs.Empty and the shared sender.
        /// </summary>
        public static void LoginCancel()
        {
            // When we want to fire the event, we call the EventHandler 
            // and pass in the sender and an EvenArg - not passing in anything, since we 
            // don't use it's content.
            LoginCancelled(sender, EventArgs.Empty);
        }

    }
}
