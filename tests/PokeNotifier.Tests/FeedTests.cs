/*
 * Tests for the activity feed. They place a Feed phone at a random spot, post lures and gyms
 * through ParseManager, open the feed from home, tap the icons on the cards, and then check each
 * card's label texts, files in the phone's local folder and rows read back from Parse Server. The
 * poster of each row is whoever signed up last, so each test signs up before posting, and the last
 * sign-up is also the trainer who views the feed. The last three tests call ParseManager directly
 * to pin down the rules behind the feed.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace PokeNotifier.Tests
{
    /// <summary>The activity feed, hiding, liking, joining and a card's details.</summary>
    public class FeedTests
    {
        [Fact]
        public async Task FeedShowsTheTeamsNearbyGymsAndLuresNotPastSortedByTime()
        {
            var feed = new Feed();
            // The Valor poster owns the first gym and three lures. The later rows are expected to
            // stay off the feed: a lure for team Mystic, a lure that ended 5 minutes ago, a gym 30
            // km away, and a gym posted by a Mystic trainer. A new Valor trainer then signs up to
            // view the feed.
            var poster = await Phone.SignUp("Valor");
            var gym = await feed.Gym(3, 20, km: 5);
            var team = await feed.Lure("Valor", 30, km: 2);
            var everyone = await feed.Lure("*", 10, km: 8);
            await feed.Lure("Mystic", 15);
            await feed.Lure("*", -5);
            await feed.Gym(4, 25, km: 30);
            await Phone.SignUp("Mystic");
            await feed.Gym(5, 12);
            await Phone.SignUp("Valor");

            // The expected order follows time alone, not distance: the 10-minute lure at 8 km,
            // then the gym at 20 minutes and 5 km, then the team lure at 30 minutes and 2 km.
            var page = await feed.Open();
            string by = " | By " + poster.username + " (0) | ";
            // The header comes from the active location name "Ocean" that Feed wrote to Settings.
            Assert.Equal("Activity near ~ Ocean", ((Label)page.stackLayout.Children[0]).Text);
            Assert.Equal(new[]
            {
                "Lure for everyone" + by + Feed.Shown(everyone) + " | 10 min left",
                "Attack on a level 3 Gym" + by + Feed.Shown(gym) + " | 1 trainer going",
                "Lure for team Valor" + by + Feed.Shown(team) + " | 30 min left"
            }, Feed.Cards(page).Select(Feed.Text));
        }

        [Fact]
        public async Task AHiddenCardLeavesAtOnceAlsoAfterDetailsAndStaysHidden()
        {
            var feed = new Feed();
            await Phone.SignUp();
            await feed.Lure("*", 10);
            await feed.Gym(2, 20);
            await feed.Lure("*", 30);
            var page = await feed.Open();
            var cards = Feed.Cards(page);
            // The ids are in card order: the 10-minute lure, the 20-minute gym, then the 30-minute
            // lure.
            var ids = page.pokeCards.Select(c => c.id).ToList();

            // Hiding the middle card removes it from the page's children right away, with no
            // reload.
            Phone.Tap(Phone.All<HideIconView>(cards[1]).Single().Content);
            Assert.Equal(new[] { cards[0], cards[2] }, Feed.Cards(page));
            // Opening and closing the details of the third card must not bring back the card that
            // was already hidden.
            Phone.Tap(Phone.All<CardLocationIconView>(cards[2]).Single().Content);
            await feed.Phone.Shows<NotifierDetailXaml>();
            feed.Phone.Tap("Close");
            await feed.Phone.Shows<NotifierListPageXaml>();
            Phone.Tap(Phone.All<HideIconView>(cards[2]).Single().Content);
            Assert.Equal(new[] { cards[0] }, Feed.Cards(page));
            // ids.json is polled until it holds both hidden ids, in the order they were hidden.
            await Phone.Until(() => feed.File("ids.json") == $"[\"{ids[1]}\",\"{ids[2]}\"]", "ids.json");

            // A freshly opened feed drops the hidden ids and keeps only the first card.
            page = await feed.Open();
            Assert.Equal(new[] { ids[0] }, page.pokeCards.Select(c => c.id));
        }

        [Fact]
        public async Task ALikeIsKeptAndSavedAndOnesOwnCardCantBeLiked()
        {
            var feed = new Feed();
            var poster = await Phone.SignUp();
            await feed.Lure("*", 10);
            // The second sign-up is the viewer. Card 0 is the first poster's 10-minute lure, and
            // card 1 is the viewer's own 20-minute lure.
            await Phone.SignUp();
            await feed.Lure("*", 20);
            var page = await feed.Open();
            string id = page.pokeCards[0].id, me = Phone.Manager.getCurrentUser().ID;

            var own = await Feed.Icon<CardLikeIconView>(Feed.Cards(page)[1]);
            // The like icon on the viewer's own card has no tap recognizer and is drawn gray.
            Assert.Empty(own.GestureRecognizers);
            Assert.Equal(Color.Gray, own.IconColor);
            Phone.Tap(await Feed.Icon<CardLikeIconView>(Feed.Cards(page)[0]));
            // A like becomes one Liked_Object row for the viewer whose lure field is the card id.
            // It is also kept in locallikes.json.
            Assert.Equal(id, (string)(await Feed.Rows("Liked_Object", new { user = me }, 1)).Single()["lure"]);
            Assert.Equal(id, (string)JArray.Parse(feed.File("locallikes.json")).Single()["id"]);
            await feed.Phone.Printed("[toast] You liked " + poster.username);

            page = await feed.Open();
            var liked = await Feed.Icon<CardLikeIconView>(Feed.Cards(page)[0]);
            // After reopening, the thumbs-down icon marks the card as already liked. Tapping it
            // removes the like until locallikes.json is "[]".
            Assert.Equal("typcn-thumbs-down", liked.Icon);
            Phone.Tap(liked);
            await Phone.Until(() => feed.File("locallikes.json") == "[]", "the like to go");
        }

        [Fact]
        public async Task JoiningAGymGroupIsKeptAndSavedButNotOnOnesOwnCard()
        {
            var feed = new Feed();
            var poster = await Phone.SignUp();
            await feed.Gym(2, 10);
            // The viewer signs up second, so card 0 is the other trainer's 10-minute gym and card
            // 1 is the viewer's own.
            await Phone.SignUp();
            await feed.Gym(3, 20);
            var page = await feed.Open();
            string id = page.pokeCards[0].id, me = Phone.Manager.getCurrentUser().ID;

            var own = await Feed.Icon<CardGoingIconView>(Feed.Cards(page)[1]);
            Assert.Empty(own.GestureRecognizers);
            Assert.Equal(Color.Gray, own.IconColor);
            Phone.Tap(await Feed.Icon<CardGoingIconView>(Feed.Cards(page)[0]));
            // Joining writes one Going_User row whose gym field is the card id, and also an entry
            // in localgoing.json.
            Assert.Equal(id, (string)(await Feed.Rows("Going_User", new { user = me }, 1)).Single()["gym"]);
            Assert.Equal(id, (string)JArray.Parse(feed.File("localgoing.json")).Single()["id"]);
            await feed.Phone.Printed("[toast] You joined the group of " + poster.username + " !");

            page = await feed.Open();
            var going = await Feed.Icon<CardGoingIconView>(Feed.Cards(page)[0]);
            // On a reopened feed the user-delete icon marks a joined group, and tapping it leaves
            // the group.
            Assert.Equal("typcn-user-delete", going.Icon);
            Phone.Tap(going);
            await Phone.Until(() => feed.File("localgoing.json") == "[]", "leaving the group");
        }

        [Fact]
        public async Task DetailsShowTheCardWithItsPinOpenTheRouteAndClose()
        {
            var feed = new Feed();
            var poster = await Phone.SignUp();
            var end = await feed.Lure("*", 15, km: 3);
            // km 0 puts the gym exactly at the feed's own Lat and Lng. The lure ends in 15
            // minutes, so it sorts before the gym that starts in 40.
            var start = await feed.Gym(6, 40, km: 0);
            var page = await feed.Open();

            var shown = new List<string>();
            foreach (var card in Feed.Cards(page))
            {
                // Each card opens its details through the location icon. The test waits for the
                // single pin, records the labels and the pin position, then taps Show route and
                // Close before moving to the next card.
                Phone.Tap(Phone.All<CardLocationIconView>(card).Single().Content);
                var details = await feed.Phone.Shows<NotifierDetailXaml>();
                var map = details.FindByName<Map>("map");
                await Phone.Until(() => map.Pins.Count == 1, "the pin");
                shown.Add(Feed.Text(details) + " | " + map.Pins[0].Position);
                feed.Phone.Tap("Show route");
                feed.Phone.Tap("Close");
                await feed.Phone.Shows<NotifierListPageXaml>();
            }
            string lure = FormattableString.Invariant($"{feed.North(3)},{feed.Lng}"), gym = FormattableString.Invariant($"{feed.Lat},{feed.Lng}");
            Assert.Equal(new[]
            {
                $"Lure details | By {poster.username} |  | {Feed.Shown(end)} 15 min left | {lure}",
                $"Gym details | By {poster.username} | 1 trainer going | {Feed.Shown(start)}  | {gym}"
            }, shown);
            // Show route prints an "[open]" line with a maps URL: the comma is escaped as %2C and
            // the kind of card is put in parentheses.
            await feed.Phone.Printed("[open] http://maps.google.com/maps?q=loc:" + lure.Replace(",", "%2C") + "(Lure)");
            await feed.Phone.Printed("[open] http://maps.google.com/maps?q=loc:" + gym.Replace(",", "%2C") + "(Gym)");
        }

        // The rules under the feed.

        [Fact]
        public async Task BothListsEndAt10KmPastGymsGoAndDistanceOrderDoesNotCount()
        {
            var feed = new Feed();
            await Phone.SignUp();
            // Lures and gyms sit on either side of 10 km, and the gyms lie east. The kept rows are
            // the 9-minute lure at 9.9 km, the 2-minute gym at 9.9 km and the 30-minute gym at 1
            // km. The gym that started a minute ago is dropped.
            await feed.Lure("*", 9, km: 9.9);
            await feed.Lure("Valor", 5, km: 10.1);
            await feed.Gym(1, 30, km: 1);
            await feed.Gym(2, 2, km: 9.9);
            await feed.Gym(3, 3, km: 10.1);
            await feed.Gym(4, -1);

            var cards = await Phone.Manager.RefreshGymsAndLuresDataAsync();
            // Minutes left are rounded, so a 9-minute lure read a few seconds later, say 8.9
            // minutes, still counts as 9. The expected order 2, 9, 30 puts the gym at 9.9 km
            // first, whatever the distances.
            Assert.Equal(new[] { 2, 9, 30 }, cards.Select(c => (int)Math.Round((c.DueDate.ToUniversalTime() - DateTime.UtcNow).TotalMinutes)));
        }

        [Fact]
        public async Task AHiddenIdOfACardNoLongerInTheFeedDoesNotKeepTheNextHidden()
        {
            var feed = new Feed();
            await Phone.SignUp();
            await feed.Lure("*", 10);
            await feed.Lure("*", 20);
            var page = await feed.Open();
            var ids = page.pokeCards.Select(c => c.id).ToList();
            // A stale id ("gone") is hidden before the first card. The test expects only ids[0] to
            // be hidden and ids[1] to stay.
            await Phone.Manager.HideId("gone");
            await Phone.Manager.HideId(ids[0]);

            page = await feed.Open();
            Assert.Equal(new[] { ids[1] }, page.pokeCards.Select(c => c.id));
        }

        [Fact]
        public async Task LikesAndGoingsAreKeptPerCard()
        {
            new Phone().Start();
            var manager = Phone.Manager;
            // Both checks run once on empty storage before anything is added.
            await manager.isAlreadyLiked("a");
            await manager.isAlreadyGoing("a");
            foreach (var id in new[] { "a", "b" })
            {
                await manager.AddLocalLike(new Liked_Object { id = id });
                await manager.AddLocalGoingUser(new Going_User { id = id });
            }
            await manager.RemoveLocalLike(new Liked_Object { id = "a" });
            await manager.RemoveLocalGoingUser(new Going_User { id = "b" });

            // A fresh ParseManager has to report what the first one kept. "a" lost its like but
            // kept its going, and "b" is the other way round.
            manager = new ParseManager(null);
            Assert.Equal(new[] { false, true, true, false }, new[]
            {
                await manager.isAlreadyLiked("a"), await manager.isAlreadyLiked("b"),
                await manager.isAlreadyGoing("a"), await manager.isAlreadyGoing("b")
            });
        }
    }
}
