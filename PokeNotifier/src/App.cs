/*
 * Builds the first screen: a current user gets their team applied and a navigation page on the
 * home page, otherwise the start page, both with the bluePrimary bar colour; statics share the App
 * instance and the ParseManager that pages use for server calls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsPlugin.Iconize;
using PCLStorage;

namespace PokeNotifier
{
	public partial class App : Application
	{
        private static App _instance;
        private static ParseManager parseManager;


        public static int AnimationSpeed = 250;


        public App ()
		{
		    // Set before the bar colours below, which read Instance.Resources; InitializeComponent
		    // must also run first so bluePrimary is loaded.
		    _instance = this;
            InitializeComponent();

            User user = ParseManager.getCurrentUser();
            if (user != null)
            {
                Constants.setGym(user.team);
                HomeXaml homeXaml = new HomeXaml();
                MainPage = new NavigationPage(homeXaml)
                {
                    BarTextColor = Color.White,
                    BarBackgroundColor = (Color) Instance.Resources["bluePrimary"]
                };
            }
            else
            {
                StartXaml startxaml = new StartXaml();   
                MainPage = new NavigationPage(startxaml)
                {
                    BarBackgroundColor = (Color)Instance.Resources["bluePrimary"],
                    BarTextColor = Color.White
                };
            }
        }

        public static App Instance => _instance;

        public static ParseManager ParseManager
        {
            get { return parseManager; }
            set { parseManager = value; }
        }

        /// <summary>
        /// Same as the property setter; pages read this shared static for every server call.
        /// </summary>
        public static void SetParseManager(ParseManager parseManager)
        {
            ParseManager = parseManager;
        }

        protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}
	}
}
