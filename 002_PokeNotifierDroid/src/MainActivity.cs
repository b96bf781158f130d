using System;
using System.Linq;
using System.Threading;
using Parse;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PokeNotifier.Droid
{
	/// <summary>
	/// What the Android activity does when the app opens: the Forms platform, Parse, the app's
	/// storage and the app itself. Main plays the phone: it prints the page that opens, and each
	/// line of input taps the button of that text on the page shown.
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
			Console.WriteLine ("[page] " + activity.VisiblePage.GetType ().Name);

			string line;
			while ((line = Console.ReadLine ()) != null) {
				var button = Buttons (activity.VisiblePage).FirstOrDefault (b => b.Text == line.Trim ());
				if (button == null) {
					Console.WriteLine ("[no button] " + line);
					continue;
				}
				button.SendClicked ();
				Thread.Sleep (3000);
				Console.WriteLine ("[page] " + activity.VisiblePage.GetType ().Name);
			}
		}

		static System.Collections.Generic.IEnumerable<Button> Buttons (Element element)
		{
			if (element is Button button && button.IsEnabled)
				yield return button;
			foreach (Element child in ((IElementController)element).LogicalChildren)
				foreach (var b in Buttons (child))
					yield return b;
		}
	}
}
