/*
 * Tests that play a new phone at a fixed position, sign up a trainer, and open a page from home by
 * its button. They then save locations, report lures and plan gym attacks. Results are checked
 * through the lines the app prints to the phone's console, the values in Settings, and rows read
 * back from Parse Server with the master key. WithoutServer makes one tap fail against an
 * unreachable server, so a test can check that a button comes back for a second try. Setting
 * PHONE_POSITION in the middle of a test moves the phone for the saves that follow.
 */
using Newtonsoft.Json.Linq;
using PokeNotifier.Helpers;
using Xamarin.Forms;
using Xunit;
using Map = Xamarin.Forms.GoogleMaps.Map;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Segments = SegmentedControl.FormsPlugin.Abstractions.SegmentedControl;

namespace PokeNotifier.Tests
{
    /// <summary>Locations, reporting a lure, planning a gym attack; then their rules.</summary>
    public class LocationAndReportTests
    {
        /// <summary>
        /// This is a second phone position, used so that a location saved later lands away from
        /// Berlin.
        /// </summary>
        const string Alexanderplatz = "52.521918,13.413215";

        /// <summary>A new trainer signed up on a new phone, home shown, then the page of that button.</summary>
        static async Task<(Phone, string, T)> Open<T>(string button, string position = Phone.Berlin, string input = "") where T : Page
        {
            // SignUp goes through the app's ParseManager, so the app is started first. It is
            // started once more afterwards and is expected to show home signed in. The tuple holds
            // the phone, the new trainer's object id and the page that the button opens.
            var phone = new Phone(position, input).Start();
            await Phone.SignUp();
            phone.Start();
            await phone.Shows<HomeXaml>();
            phone.Tap(button);
            return (phone, Phone.Manager.getCurrentUser().ID, await phone.Shows<T>());
        }

        /// <summary>
        /// Splitting on the line gives one more part than it has occurrences. For example, "x L y
        /// L" split on "L" gives 3 parts, so times = 2 is met once the line has shown twice.
        /// </summary>
        static Task Printed(Phone phone, string line, int times) =>
            Phone.Until(() => phone.Output.Split(line).Length > times, times + " x " + line + " in:\n" + phone.Output);

        static async Task<LocationDetailXaml> SaveLocation(Phone phone, string name)
        {
            phone.Tap("New location");
            var detail = await phone.Shows<LocationDetailXaml>();
            detail.FindByName<Entry>("txtLocationName").Text = name;
            phone.Tap("Save");
            return detail;
        }

        /// <summary>
        /// Location rows are matched on a pointer to the trainer's _User row.
        /// </summary>
        static Task<JArray> Locations(string user) => Phone.Rows("Location", new { user = Phone.Pointer(user) });

        static void At(JToken row, double lat, double lng)
        {
            // Coordinates are compared to 6 decimal places.
            Assert.Equal(lat, (double)row["coordinates"]["latitude"], 6);
            Assert.Equal(lng, (double)row["coordinates"]["longitude"], 6);
        }

        static async Task<Map> MapWithPins(Phone phone, string loaded)
        {
            // The map is read only after the loaded line is printed, once its pins are expected to
            // be there.
            await phone.Printed("[success] " + loaded);
            return phone.Page.FindByName<Map>("map");
        }

        [Fact]
        public async Task LocationsAreSavedAtThePhonesPlaceSwitchedInSettingsAndRemoved()
        {
            var (phone, me, list) = await Open<LocationsXaml>("My locations");
            phone.Tap("New location");
            var first = await phone.Shows<LocationDetailXaml>();
            // Save stays disabled for an empty name and for the two-letter name "ab".
            Assert.False(first.FindByName<Button>("btnSave").IsEnabled);
            first.FindByName<Entry>("txtLocationName").Text = "ab";
            Assert.False(first.FindByName<Button>("btnSave").IsEnabled);
            first.FindByName<Entry>("txtLocationName").Text = "Lustgarten";
            // The first save fails against the unreachable server. Save is expected to come back
            // enabled, and the second tap saves for real.
            await phone.WithoutServer(() => phone.Tap("Save"));
            await Phone.Until(() => first.FindByName<Button>("btnSave").IsEnabled, "Save back");
            phone.Tap("Save");
            await Printed(phone, "[success] Location saved", 1);
            // Popping the detail page is also expected to print one more unreachable-server error.
            await phone.WithoutServer(() => first.Navigation.PopAsync());

            // The second location is saved at Alexanderplatz. It becomes the active one, and
            // Lustgarten keeps the Berlin coordinates 52.52, 13.405 but is no longer active.
            Environment.SetEnvironmentVariable("PHONE_POSITION", Alexanderplatz);
            await SaveLocation(phone, "Alex");
            await Printed(phone, "[success] Location saved", 2);
            var rows = await Locations(me);
            Assert.Equal(2, rows.Count);
            var alex = rows.Single(r => (string)r["name"] == "Alex");
            var lustgarten = rows.Single(r => (string)r["name"] == "Lustgarten");
            Assert.True((bool)alex["active"]);
            Assert.False((bool)lustgarten["active"]);
            At(alex, 52.521918, 13.413215);
            At(lustgarten, 52.52, 13.405);
            Assert.Equal("Alex", Settings.ActiveLocation);
            Assert.Equal(52.521918, Settings.ActiveLocationLatitude, 6);

            await phone.Page.Navigation.PopAsync();
            var listview = list.FindByName<ListView>("listview");
            // The list is polled because it reloads after the pop. Picking an item opens its
            // detail and clears the selection.
            await Phone.Until(() => (listview.ItemsSource as List<Location>)?.Count == 2, "both in the list");
            listview.SelectedItem = ((List<Location>)listview.ItemsSource).Single(l => l.name == "Lustgarten");
            await phone.Shows<LocationDetailXaml>();
            Assert.Null(listview.SelectedItem);
            // Activate fails once without the server and then succeeds on a second tap.
            await phone.WithoutServer(() => phone.Tap("Activate"));
            await Phone.Until(() => phone.Page.FindByName<Button>("btnActivate").IsEnabled, "Activate back");
            phone.Tap("Activate");
            await phone.Printed("[success] Activated");
            Assert.Equal("Lustgarten", Settings.ActiveLocation);
            Assert.Equal(52.52, Settings.ActiveLocationLatitude, 6);
            Assert.Equal(13.405, Settings.ActiveLocationLongitude, 6);
            // Sorted by name, Alex comes before Lustgarten, so only the second row is active.
            Assert.Equal(new[] { false, true }, (await Locations(me)).OrderBy(r => (string)r["name"]).Select(r => (bool)r["active"]));

            // The button takes taps again once its tap animation is over.
            await Phone.Until(() => phone.Page.FindByName<Button>("btnActivate").IsEnabled, "the button back");
            // Deactivating leaves no active location: Settings show "No active location" with
            // latitude 0, and every row is inactive.
            phone.Tap("Deactivate");
            await phone.Printed("[success] Deactivated");
            Assert.Equal("No active location", Settings.ActiveLocation);
            Assert.Equal(0, Settings.ActiveLocationLatitude);
            Assert.All(await Locations(me), r => Assert.False((bool)r["active"]));

            // Removing the shown Lustgarten returns to the list and leaves only Alex.
            phone.Tap("Remove");
            await phone.Printed("[alert] Done: The location was removed.");
            await phone.Shows<LocationsXaml>();
            Assert.Equal("Alex", (string)(await Locations(me)).Single()["name"]);

            // Removing a location that is not the active one leaves the active one in settings.
            await SaveLocation(phone, "Dom");
            // Dom is saved third, so the printed line is counted three times. Saving it makes Dom
            // the active location.
            await Printed(phone, "[success] Location saved", 3);
            await phone.Page.Navigation.PopAsync();
            await Phone.Until(() => (listview.ItemsSource as List<Location>)?.Any(l => l.name == "Dom") == true, "Dom in the list");
            listview.SelectedItem = ((List<Location>)listview.ItemsSource).Single(l => l.name == "Alex");
            await phone.Shows<LocationDetailXaml>();
            phone.Tap("Remove");
            // Removing Alex, which is not active, leaves Dom in Settings.
            await Printed(phone, "[alert] Done: The location was removed.", 2);
            Assert.Equal("Dom", Settings.ActiveLocation);
        }

        [Fact]
        public async Task ALureIsSavedForTheTeamAndForEveryoneThenSharedAndLeft()
        {
            // The phone's console input holds a single line, "Share", which the app reads when it
            // asks; the [share] line is expected after the first notify.
            var (phone, me, _) = await Open<PokeLuresXaml>("Report a lure", input: "Share\n");
            // Five pokéstops around Berlin are expected as pins.
            var map = await MapWithPins(phone, "Pokéstops loaded");
            Assert.Equal(new[] { "Altes Museum", "Checkpoint Charlie", "Gendarmenmarkt", "Neptunbrunnen", "Weltzeituhr" },
                map.Pins.Select(p => p.Label).OrderBy(l => l));
            Assert.Equal(new Position(52.519171, 13.406091), map.Pins.Single(p => p.Label == "Neptunbrunnen").Position);
            // A map click is followed by dragging the draggable pin. The drag end, 52.5195,
            // 13.4065, is the point both lures are saved at.
            map.SendMapClicked(new Position(52.5, 13.4));
            map.SendPinDragEnd(map.Pins.Single(p => p.IsDraggable), new Position(52.5195, 13.4065));
            phone.Tap("Next");
            var detail = await phone.Shows<PokeLuresDetailXaml>();
            var minutes = detail.FindByName<Picker>("TimeLeftPicker");

            var before = DateTime.UtcNow;
            // From the saved end times, index 14 means 15 minutes and index 29 means 30 minutes.
            minutes.SelectedIndex = 14;
            // The first notify fails without the server, and the button stays enabled for the
            // retry.
            await phone.WithoutServer(() => phone.Tap("Notify trainers"));
            Assert.True(detail.FindByName<Button>("btn_notify").IsEnabled);
            phone.Tap("Notify trainers");
            await phone.Printed("[share] ");
            Assert.Contains("maps.google.com/maps?q=loc:52.5195,13.4065(Lure active until", phone.Output);
            // The first lure goes to the team and the second, after segment 1 is chosen, goes to
            // everyone. Sorted by notify, "*" comes first, so lures[0] is the 30-minute lure and
            // lures[1] is the 15-minute one.
            detail.FindByName<Segments>("SegControl").SelectedSegment = 1;
            minutes.SelectedIndex = 29;
            phone.Tap("Notify trainers");
            await phone.Shows<PokeLuresXaml>();
            var after = DateTime.UtcNow;

            var lures = (await Phone.Rows("Lure", new { user = Phone.Pointer(me) })).OrderBy(r => (string)r["notify"]).ToList();
            Assert.Equal(new[] { "*", "Valor" }, lures.Select(r => (string)r["notify"]));
            Assert.All(lures, r => At(r, 52.5195, 13.4065));
            // The end times are bracketed by the clock read before the first save and after the
            // second.
            Assert.InRange(Utc(lures[1]["exp_date"]), before.AddMinutes(15), after.AddMinutes(15));
            Assert.InRange(Utc(lures[0]["exp_date"]), before.AddMinutes(30), after.AddMinutes(30));
        }

        /// <summary>
        /// Parse dates arrive as objects whose iso field holds the time.
        /// </summary>
        static DateTime Utc(JToken date) => ((DateTime)date["iso"]).ToUniversalTime();

        [Fact]
        public async Task AGymAttackIsSavedAtTheChosenGymWithItsLevelDateAndTime()
        {
            var (phone, me, _) = await Open<GymAttackXaml>("Plan a gym attack");
            var map = await MapWithPins(phone, "Gyms loaded");
            Assert.Equal(new[] { "Berliner Dom", "Brandenburger Tor", "Fernsehturm", "Reichstag" }, map.Pins.Select(p => p.Label).OrderBy(l => l));
            // Fernsehturm is chosen, and its pin position is the gym's saved coordinates.
            map.SelectPin(map.Pins.Single(p => p.Label == "Fernsehturm"));
            phone.Tap("Next");
            var detail = await phone.Shows<GymAttackDetailXaml>();
            // Index 14 of the level picker is expected to save as level 15. The team is Valor, the
            // default of SignUp.
            detail.FindByName<Picker>("GymLevelPicker").SelectedIndex = 14;
            // Today at 20:30 local time is expected back as the same instant in UTC.
            detail.FindByName<DatePicker>("planDate").Date = DateTime.Today;
            detail.FindByName<TimePicker>("planTime").Time = new TimeSpan(20, 30, 0);
            await phone.WithoutServer(() => phone.Tap("Notify trainers"));
            await Phone.Until(() => detail.FindByName<Button>("btnNotify").IsEnabled, "the button back");
            phone.Tap("Notify trainers");
            // After a save an action sheet asks "What next?", and the gym map is shown again.
            await phone.Printed("[actionsheet] What next?");
            await phone.Shows<GymAttackXaml>();

            var gym = (await Phone.Rows("Gym", new { user = Phone.Pointer(me) })).Single();
            At(gym, 52.520815, 13.409419);
            Assert.Equal(15, (int)gym["gym_level"]);
            Assert.Equal("Valor", (string)gym["team"]);
            Assert.Equal(DateTime.Today.AddHours(20.5).ToUniversalTime(), Utc(gym["date"]));
        }

        [Fact]
        public async Task WithoutAPositionTheLocationAlertShowsAndNothingIsSaved()
        {
            // With no position, saving is expected to print the location-disabled alert, save no
            // row, and leave no active location.
            var (phone, me, _) = await Open<LocationsXaml>("My locations", position: null);
            await SaveLocation(phone, "Nowhere");
            await phone.Printed("[alert] Location disabled: Turn on");
            Assert.Empty(await Locations(me));
            Assert.Equal("No active location", Settings.ActiveLocation);
        }

        [Fact]
        public async Task SavingALocationLeavesOtherTrainersActiveLocationsActive()
        {
            var (phone, mine, _) = await Open<LocationsXaml>("My locations");
            await SaveLocation(phone, "Mine");
            await phone.Printed("[success] Location saved");
            // A second phone and trainer save their own location, and both locations are expected
            // to stay active.
            var (other, theirs, _) = await Open<LocationsXaml>("My locations");
            await SaveLocation(other, "Theirs");
            await other.Printed("[success] Location saved");
            Assert.True((bool)(await Locations(mine)).Single()["active"]);
            Assert.True((bool)(await Locations(theirs)).Single()["active"]);
        }

        [Fact]
        public async Task NextWithNoPointChosenShowsTheAlertOnTheLureAndTheGymMap()
        {
            var (phone, _, lures) = await Open<PokeLuresXaml>("Report a lure");
            // Next with no pokéstop chosen only prints an alert and stays on the same page. The
            // gym map is expected to behave the same way.
            phone.Tap("Next");
            await phone.Printed("[alert] No pokéstop chosen: Tap the map to choose the pokéstop first.");
            Assert.Same(lures, phone.Page);

            await lures.Navigation.PopAsync();
            phone.Tap("Plan a gym attack");
            var gyms = await phone.Shows<GymAttackXaml>();
            phone.Tap("Next");
            await phone.Printed("[alert] No gym chosen: Tap the map to choose the gym first.");
            Assert.Same(gyms, phone.Page);
        }
    }
}
