/*
 * Empty content view with no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace PokeNotifier
{
    public class AdMobView : ContentView
    {
        public AdMobView()
        {
        }

    }
}
