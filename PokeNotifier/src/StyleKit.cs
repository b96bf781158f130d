using Xamarin.Forms;

namespace PokeNotifier
{
    /// <summary>
    /// Colours and images shared by the activity cards.
    /// </summary>
    public static class StyleKit
    {
        public static readonly Color LightTextColor = Color.FromHex("#5F6A6A");
        public static readonly Color MediumGrey = Color.FromHex("#909497");
        public static readonly Color CardFooterBackgroundColor = Color.FromHex("#F4F6F6");

        public static class Status
        {
            public static readonly Color CompletedColor = Color.FromHex("#27AE60");
            public static readonly Color UnresolvedColor = Color.FromHex("#BDC3C7");
        }

        public static class Icons
        {
            public static readonly ImageSource Shadow0240 = ImageSource.FromFile("shadow0240.png");
        }
    }
}
