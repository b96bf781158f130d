/*
 * Name and id pair with settable properties and no logic.
 */
using Xamarin.Forms.GoogleMaps;

namespace PokeNotifier
{
    public class Token
    {
        public Token()
        {
        }
        public string name { get; set; }
        public string id { get; set; }
    }
}
