using System;
using Xamarin.Forms;

namespace PokeNotifier
{
    public class CustomButton : Xamarin.Forms.Button
    {
        public CustomButton()
        {
            // The button stays disabled for both 80 ms steps, about 160 ms in all, so taps during
            // the animation are ignored.
            Clicked += async (sender, e) =>
            {
                // Stopping multiple tapping over a button
                IsEnabled = false;
 
                // Scaling button for 20% (Growing size and returning to normal)
                var senderButton = (CustomButton)sender;    

                await senderButton.ScaleTo(1.2, 80);
                await senderButton.ScaleTo(1, 80);

                // Restoring button
                IsEnabled = true;
            };
        }
    }
}
