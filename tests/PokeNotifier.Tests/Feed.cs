using FormsPlugin.Iconize;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace PokeNotifier.Tests
{
    /// <summary>
    /// A phone whose active location is a random spot of the globe, so that other tests' and
    /// earlier runs' rows are almost never within reach of it; gyms and lures are posted there through ParseManager by the
    /// user signed in last, and the feed is opened from home as a person does.
    /// </summary>
    public class Feed
    {
        static readonly Random random = new Random();
        public readonly double Lat = -60 + random.NextDouble() * 120, Lng = -170 + random.NextDouble() * 340;
        public readonly Phone Phone;

        public Feed()
        {
            Phone = new Phone(FormattableString.Invariant($"{Lat},{Lng}")).Start();
            Helpers.Settings.ActiveLocation = "Ocean";
            Helpers.Settings.ActiveLocationLatitude = Lat;
            Helpers.Settings.ActiveLocationLongitude = Lng;
        }

        // The latitude km north of the active location.
        public double North(double km) => Lat + km / 111.195;

        /// <summary>Saves a lure km north that ends in minutes; returns its end.</summary>
        public async Task<DateTime> Lure(string notify, double minutes, double km = 1)
        {
            var lure = new Lure { notify = notify, latitude = North(km), longitude = Lng, exp_date = DateTime.UtcNow.AddMinutes(minutes) };
            await Phone.Manager.SaveLureAsync(lure);
            return lure.exp_date;
        }

        /// <summary>Saves a gym attack km east that starts in minutes; returns its start.</summary>
        public async Task<DateTime> Gym(int level, double minutes, double km = 1)
        {
            var gym = new Gym { gym_level = level, latitude = Lat, longitude = Lng + km / 111.195 / Math.Cos(Lat * Math.PI / 180), date = DateTime.UtcNow.AddMinutes(minutes) };
            await Phone.Manager.SaveGymAsync(gym);
            return gym.date;
        }

        public async Task<NotifierListPageXaml> Open()
        {
            Phone.Start();
            Phone.Tap("Activity");
            var page = await Phone.Shows<NotifierListPageXaml>();
            await Phone.Until(() => page.Content != null, "the cards");
            return page;
        }

        public static List<View> Cards(NotifierListPageXaml page) => page.stackLayout.Children.Skip(1).ToList();

        // What a card shows: its labels' texts, joined by " | ".
        public static string Text(Element view) =>
            string.Join(" | ", Phone.All<Label>(view).Select(l => l.FormattedText?.ToString() ?? l.Text));

        public static string Shown(DateTime date) => date.ToLocalTime().ToString("g");

        // The icon of an icon view once it has one (the like and going icons ask the phone first).
        public static async Task<IconImage> Icon<T>(View card) where T : ContentView
        {
            var view = Phone.All<T>(card).Single();
            await Phone.Until(() => view.Content != null, typeof(T).Name);
            return (IconImage)view.Content;
        }

        // A file of the phone's "local" folder; "" while there is none.
        public string File(string name)
        {
            string path = Path.Combine(Phone.Storage, "local", name);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : "";
        }

        /// <summary>The rows of a class that match where, once there are count of them.</summary>
        public static Task<JArray> Rows(string className, object where, int count) => Rows(className, where, rows => rows.Count == count);

        public static async Task<JArray> Rows(string className, object where, Func<JArray, bool> done)
        {
            JArray rows = null;
            for (int i = 0; i < 100 && !done(rows = await Phone.Rows(className, where)); i++)
                await Task.Delay(100);
            return rows;
        }
    }
}
