// Stand-in for the Facebook sign-in that a renderer shows on a phone for FBLoginPage: Facebook
// sign-in is not rebuilt here, so whenever the page is shown it answers that the person cancelled.
using Xamarin.Forms;

namespace PokeNotifier.Droid
{
	public static class FBLoginPageRenderer
	{
		public static void Attach (Application application)
		{
			application.ModalPushed += (sender, e) => {
				if (e.Modal is FBLoginPage) {
					FBLoginPage.LoginCancel ();
				}
			};
		}
	}
}
