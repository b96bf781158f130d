/*
 * Drives the app end to end through the Phone harness: it starts the app, taps buttons by their
 * label, waits for a page type or a printed line, and then checks the backend rows with
 * Phone.Rows. The tests share static state in Constants (team, gym colour, RestKey) and
 * Helpers.Settings. Constants.setGym(null) clears the team, so a later check shows the value came
 * back from the user and was not left over in memory. Sign up, log in and Facebook each end on
 * HomeXaml with the user's team loaded.
 */
using PokeNotifier.Droid;
using Xamarin.Forms;
using Xunit;

namespace PokeNotifier.Tests
{
    /// <summary>Open the app, sign up, name and team, log in, Facebook, home.</summary>
    public class StartTests
    {
        [Fact]
        public void OpensStartWithoutSessionAndHomeWithTheTeamChosenAtSignUp()
        {
            var phone = new Phone();
            // The script is one step per line: tap Sign up, fill the two fields, pick Instinct,
            // then Save. The output it returns records each page the app opens, so it must begin
            // on the start page and reach home.
            string signUp = phone.RunStart("Sign up\n1=" + Phone.NewName() + "\n2=Instinct\nSave\n");
            Assert.StartsWith("[page] StartXaml", signUp);
            Assert.Contains("[page] HomeXaml", signUp);
            // A second run with an empty script opens home first, because the session made by the
            // sign-up is still there.
            Assert.StartsWith("[page] HomeXaml", phone.RunStart(""));

            // This clears the team in memory. Start on the same phone must then bring Instinct
            // back from the signed-in user.
            Constants.setGym(null);
            phone.Start();
            Assert.IsType<HomeXaml>(phone.Page);
            Assert.Equal("Instinct", Constants.myTeam);
        }

        [Fact]
        public async Task AnonymousSignUpMakesAUserOnTheServerAndOpensRegistrationToUpdate()
        {
            var phone = new Phone().Start();
            phone.Tap("Sign up");
            var register = await phone.Shows<RegisterXaml>();

            // The anonymous sign-up has already made the user, so the registration page opens in
            // update mode rather than creating a second user.
            Assert.True(register.isUpdate);
            string id = Phone.Manager.getCurrentUser().ID;
            Assert.Single(await Phone.Rows("_User", new { objectId = id }));
            await phone.Printed("[success] Success!");
        }

        [Fact]
        public async Task AnonymousSignUpThatTheServerRefusesOpensHome()
        {
            // RestKey is static and shared by every test. The finally block puts the real key
            // back, or each later test would also be refused by the server.
            string key = Constants.RestKey;
            Constants.RestKey = "not the key";
            try
            {
                var phone = new Phone().Start();
                phone.Tap("Sign up");
                await phone.Shows<HomeXaml>();
                // When the server refuses the sign-up, home still opens, but no current user is
                // left behind.
                Assert.Null(Phone.Manager.getCurrentUser());
            }
            finally
            {
                Constants.RestKey = key;
            }
        }

        [Fact]
        public async Task NameAndTeamAreSavedOnTheUserAndTheInstallationIsLinked()
        {
            var phone = new Phone().Start();
            phone.Tap("Sign up");
            var register = await phone.Shows<RegisterXaml>();
            var name = register.FindByName<Entry>("usernameEntry");
            var button = register.FindByName<Button>("btnRegister");

            // A two-character name keeps Save disabled, while a fresh generated name enables it.
            name.Text = "ab";
            Assert.False(button.IsEnabled);
            name.Text = Phone.NewName();
            Assert.True(button.IsEnabled);
            register.FindByName<SegmentedControl.FormsPlugin.Abstractions.SegmentedControl>("SegControl").SelectedSegment = 2;
            button.SendClicked();
            await phone.Shows<HomeXaml>();

            Assert.Equal("Instinct", Constants.myTeam);
            string id = Phone.Manager.getCurrentUser().ID;
            var user = (await Phone.Rows("_User", new { objectId = id })).Single();
            Assert.Equal(name.Text, (string)user["username"]);
            Assert.Equal("Instinct", (string)user["team"]);
            // Saving also links exactly one installation row to the user, through a pointer.
            Assert.Single(await Phone.Rows("_Installation", new { user = Phone.Pointer(id) }));
        }

        [Fact]
        public async Task UpdatingNameAndTeamKeepsThePointsEarned()
        {
            new Phone().Start();
            var user = await Phone.SignUp("Valor");
            string id = Phone.Manager.getCurrentUser().ID;
            // The points are written straight to the server row. The update below must not reset
            // them: the row ends as ("Mystic", 7).
            await Phone.Update("_User", id, new { points = 7 });
            await Phone.Manager.LoginUserAsync(user.username, user.password);
            await Phone.Manager.UpdateUserAsync(Phone.NewName(), "Mystic");
            var row = (await Phone.Rows("_User", new { objectId = id })).Single();
            Assert.Equal(("Mystic", 7), ((string)row["team"], (int)row["points"]));
        }

        [Fact]
        public async Task LogInRefusesBlankFieldsAndAWrongPasswordAndOpensHomeForTheRightOne()
        {
            new Phone().Start();
            var user = await Phone.SignUp("Valor");
            Constants.setGym(null);

            var phone = new Phone().Start();
            phone.Tap("Log in");
            var login = await phone.Shows<LoginXaml>();
            login.FindByName<Entry>("txtUsername").Text = user.username;
            // A password made only of spaces counts as blank. The alert is shown and no
            // "[loading]" is printed, so no login is started.
            login.FindByName<Entry>("txtPassword").Text = "  ";
            phone.Tap("Log in");
            await phone.Printed("[alert] Error: Please fill in every field.");
            Assert.DoesNotContain("[loading]", phone.Output);

            login.FindByName<Entry>("txtPassword").Text = "wrong";
            phone.Tap("Log in");
            // A wrong password prints an error and leaves the login page open.
            await phone.Printed("[error] Login failed");
            Assert.IsType<LoginXaml>(phone.Page);

            login.FindByName<Entry>("txtPassword").Text = user.password;
            phone.Tap("Log in");
            await phone.Shows<HomeXaml>();
            Assert.Equal("Valor", Constants.myTeam);
        }

        [Fact]
        public async Task FacebookCancelClosesThePageAndSuccessOpensHome()
        {
            var phone = new Phone().Start();
            var closed = new List<Page>();
            phone.Activity.Application.ModalPopped += (s, e) => closed.Add(e.Modal);
            // No success is signalled in this first half, so the Facebook page is expected to be
            // popped as a modal and leave the start page in view.
            FBLoginPageRenderer.Attach(phone.Activity.Application);
            phone.Tap("Log in with Facebook");
            await Phone.Until(() => closed.Count == 1, "the Facebook page to close");
            Assert.IsType<FBLoginPage>(closed[0]);
            Assert.IsType<StartXaml>(phone.Page);

            phone = new Phone().Start();
            await Phone.SignUp("Mystic");
            Constants.setGym(null);
            // Each modal push at once reports a Facebook success, which stands in for the user
            // finishing the Facebook login.
            phone.Activity.Application.ModalPushed += (s, e) => FBLoginPage.LoginSuccess();
            phone.Tap("Log in with Facebook");
            await phone.Shows<HomeXaml>();
            // On success the Facebook modal is gone as well as home being shown.
            Assert.Empty(phone.Activity.Application.NavigationProxy.ModalStack);
            Assert.Equal("Mystic", Constants.myTeam);
        }

        [Fact]
        public async Task HomeOpensEachPageAndFollowsTheActiveLocation()
        {
            var phone = new Phone().Start();
            await Phone.SignUp();
            phone.Start();
            var home = await phone.Shows<HomeXaml>();
            var label = home.FindByName<Label>("lblActiveLocation");
            Assert.Equal("No active location", label.Text);
            // Changing the setting updates the label straight away, without leaving or reopening
            // home.
            Helpers.Settings.ActiveLocation = "Lustgarten";
            Assert.Equal("Lustgarten", label.Text);

            var pages = new Dictionary<string, Type>
            {
                ["Report a lure"] = typeof(PokeLuresXaml), ["Plan a gym attack"] = typeof(GymAttackXaml),
                ["Activity"] = typeof(NotifierListPageXaml), ["My locations"] = typeof(LocationsXaml),
                ["Wanted Pokémon"] = typeof(WantedPokemonTableXaml)
            };
            // Each button must open its own page type. The test pops back to home before the next
            // tap, so every tap starts from home.
            foreach (var page in pages)
            {
                phone.Tap(page.Key);
                await Phone.Until(() => phone.Page.GetType() == page.Value, page.Key);
                await phone.Page.Navigation.PopAsync();
                await phone.Shows<HomeXaml>();
            }
        }

        [Theory]
        [InlineData("Mystic", "#1976D2")]
        [InlineData("Valor", "#D32F2F")]
        [InlineData("Instinct", "#FBC02D")]
        [InlineData(null, "#808080")]
        public void EachTeamGetsItsGymColour(string team, string colour)
        {
            // A null team is valid and gives grey, so the theory covers the no-team case as well
            // as the three teams.
            Constants.setGym(team);
            Assert.Equal(team, Constants.myTeam);
            Assert.Equal(Color.FromHex(colour), Constants.myGymColor);
        }
    }
}
