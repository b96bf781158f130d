using System.Globalization;
using System.Threading;
using Xamarin.Forms;

[assembly: Dependency(typeof(PokeNotifier.Droid.Localize))]

namespace PokeNotifier.Droid
{
	/// <summary>
	/// The phone's language: the machine's UI culture, which SetLocale makes the thread's.
	/// </summary>
	public class Localize : ILocalize
	{
		public void SetLocale ()
		{
			CultureInfo ci = GetCurrentCultureInfo ();
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
		}

		public CultureInfo GetCurrentCultureInfo ()
		{
			return CultureInfo.CurrentUICulture;
		}
	}
}
