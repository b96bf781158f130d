/*
 * Latitude and longitude pair filled by the constructor; both properties remain settable.
 */
using Xamarin.Forms.GoogleMaps;

namespace PokeNotifier
{
    public class Pos
    {
        public Pos(double lat, double lng)
        {
            latitude = lat;
            longitude = lng;
        }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
