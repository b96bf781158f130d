using System;
using Parse;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PokeNotifier.Droid
{
	/// <summary>
	/// What the Android activity does when the app opens: the Forms platform, Parse, the app's
	/// storage and the app itself. Main hands the activity to the phone's screen and touch on the
	/// console.
	/// </summary>
	public class MainActivity : FormsAppCompatActivity
	{
		public void OnCreate ()
		{
			Forms.Init ();
			ParseClient.Initialize (Constants.ApplicationId, Constants.RestKey, Constants.ParseServer);
			StartApp ();
		}

		// Kept apart from OnCreate so that ParseStorage, which reads the signed-in user when it is
		// first used, starts after Parse is initialised.
		void StartApp ()
		{
			App.SetParseManager (new ParseManager (ParseStorage.Default));
			LoadApplication (new App ());
		}

		public static void Main (string[] args)
		{
			var activity = new MainActivity ();
			activity.OnCreate ();
			FBLoginPageRenderer.Attach (activity.Application);
			PhoneScreen.Run (activity, Console.In);
		}
	}
}
