/*
 * Data for one map pin. Its latitude and longitude setters divide the incoming value by one
 * million before storing it.
 */
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace PokeNotifier
{
    public class MapPin
    {
        private double _poke_lat;

        private double _poke_lng;

        public MapPin()
        {
        }

        public string poke_id { get; set; }

        public double poke_lat
        {
            get
            {
                return _poke_lat;
            }
            set
            {
                // For example, assigning 48856613 stores 48.856613.
                _poke_lat = value / 1e6;
            }
        }

        public double poke_lng
        {
            get
            {
                return _poke_lng;
            }
            set
            {
                // The getter returns the divided value, so assigning a read value back divides it
                // a second time.
                _poke_lng = value / 1e6;
            }
        }

        public string poke_title { get; set; }

        public string poke_type { get; set; }

        public int realrand { get; set; }

        public int poke_enabled { get; set; }
        public int confirm { get; set; }

        public string cleantitle { get; set; }

    }
}
