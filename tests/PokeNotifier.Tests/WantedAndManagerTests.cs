/*
 * Tests the wanted-Pokémon list against the server and calls ParseManager directly. Each row's
 * switch writes through at once: switching on saves one WantedPokemon row for the user and
 * switching off deletes it. When the list is reopened it marks as tracked the Pokémon that have
 * rows. The manager test makes a user with email, posts a lure and a gym through Feed, and reads
 * them back one by one and as lists.
 */
using Xamarin.Forms;
using Xunit;

namespace PokeNotifier.Tests
{
    /// <summary>Wanted Pokémon, and ParseManager's calls that no page makes.</summary>
    public class WantedAndManagerTests
    {
        // Opens the wanted list from home; the switch of a row is taken from its cell as a renderer makes it.
        static async Task<ListView> Wanted(Phone phone)
        {
            phone.Tap("Wanted Pokémon");
            var list = (await phone.Shows<WantedPokemonTableXaml>()).FindByName<ListView>("listview");
            await Phone.Until(() => list.ItemsSource != null, "the Pokémon");
            return list;
        }

        /// <summary>
        /// The number is 1-based: Switch(list, 25) reads TemplatedItems[24]. Each cell's view must
        /// hold exactly one Switch.
        /// </summary>
        static Switch Switch(ListView list, int number) => Phone.All<Switch>(((ViewCell)list.TemplatedItems[number - 1]).View).Single();

        [Fact]
        public async Task SwitchingSavesOrDeletesTheRowAndTrackedOnesShowSwitchedOn()
        {
            var phone = new Phone().Start();
            await Phone.SignUp();
            var mine = new { user = Phone.Pointer(Phone.Manager.getCurrentUser().ID) };
            phone.Start();
            var list = await Wanted(phone);
            var items = list.ItemsSource.Cast<WantedPokemon>().ToList();
            // The list holds every name in Constants.AllPokemons in the same order, and none is
            // tracked for a new user.
            Assert.Equal(Constants.AllPokemons, items.Select(p => p.name));
            Assert.DoesNotContain(items, p => p.tracked);

            await phone.WithoutServer(() => Switch(list, 1).IsToggled = true);
            var pikachu = Switch(list, 25);
            pikachu.IsToggled = true;
            // The expected row count is passed in, here 1 after switching on and 0 after switching
            // off.
            Assert.Single(await Feed.Rows("WantedPokemon", mine, 1));
            pikachu.IsToggled = false;
            Assert.Empty(await Feed.Rows("WantedPokemon", mine, 0));
            pikachu.IsToggled = true;
            Assert.Equal(25, (int)(await Feed.Rows("WantedPokemon", mine, 1)).Single()["pokemon_id"]);

            await phone.Page.Navigation.PopAsync();
            // Opening the list without a server is only required to finish. The list is then
            // opened again with the server.
            await phone.WithoutServer(() => phone.Tap("Wanted Pokémon"));
            await phone.Page.Navigation.PopAsync();
            list = await Wanted(phone);
            // Only the Pokémon with a saved row comes back as tracked, and its switch is shown as
            // on.
            Assert.Equal(new[] { 25 }, list.ItemsSource.Cast<WantedPokemon>().Where(p => p.tracked).Select(p => p.pokemon_id));
            pikachu = Switch(list, 25);
            Assert.True(pikachu.IsToggled);
            // Bound to its cell, the tracked Pokémon is saved again; that save ends before it is switched off.
            await Feed.Rows("WantedPokemon", mine, rows => (DateTime)rows[0]["updatedAt"] > (DateTime)rows[0]["createdAt"]);
            pikachu.IsToggled = false;
            Assert.Empty(await Feed.Rows("WantedPokemon", mine, 0));
        }

        [Fact]
        public async Task ManagerSignsUpWithEmailAndReadsLuresAndGymsByIdAndAsLists()
        {
            new Phone().Start();
            // The user carries an email and a team. SaveUserAsync signs it up and makes it the
            // current user.
            var user = new User { username = Phone.NewName(), password = "secret", email = Phone.NewName() + "@example.org", team = "Instinct" };
            await Phone.Manager.SaveUserAsync(user);
            string id = Phone.Manager.getCurrentUser().ID;
            var row = (await Phone.Rows("_User", new { objectId = id })).Single();
            // A new user starts with 0 points.
            Assert.Equal((user.username, user.email, "Instinct", 0), ((string)row["username"], (string)row["email"], (string)row["team"], (int)row["points"]));
            Assert.Single(await Phone.Rows("_Installation", new { user = Phone.Pointer(id) }));

            var feed = new Feed();
            await Phone.Manager.LoginUserAsync(user.username, user.password);
            Assert.Equal(id, Phone.Manager.getCurrentUser().ID);
            // The lure is placed 2 km from the feed's point, and its latitude is later read back
            // as feed.North(2). The gym uses km: 0 and sits at feed.Lat.
            var end = await feed.Lure("Instinct", 20, km: 2);
            var start = await feed.Gym(9, 60, km: 0);
            var mine = new { user = Phone.Pointer(id) };
            string lureId = (string)(await Phone.Rows("Lure", mine)).Single()["objectId"];
            string gymId = (string)(await Phone.Rows("Gym", mine)).Single()["objectId"];

            var lure = await Phone.Manager.GetPokeLureAsync(lureId);
            Assert.Equal((user.username, id, "Instinct", feed.North(2), feed.Lng), (lure.userName, lure.userID, lure.notify, lure.latitude, lure.longitude));
            // Dates are compared within one millisecond of the values Feed returned.
            Assert.Equal(end, lure.exp_date, TimeSpan.FromMilliseconds(1));
            var gym = await Phone.Manager.GetGymAsync(gymId);
            // The gym reads back 1 user going, its level 9 and the team of the user who posted it.
            Assert.Equal((user.username, id, "Instinct", 9, 1, feed.Lat, feed.Lng), (gym.userName, gym.userID, gym.team, gym.gym_level, gym.users_going, gym.latitude, gym.longitude));
            Assert.Equal(start, gym.date, TimeSpan.FromMilliseconds(1));
            // Each list holds exactly the one lure and the one gym made here, with the same ids.
            Assert.Equal(lureId, (await Phone.Manager.GetAllPokeLureAsync()).Single().id);
            Assert.Equal(gymId, (await Phone.Manager.GetAllGymsAsync()).Single().id);
        }
    }
}
