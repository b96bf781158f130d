/*
 * Start page with three ways in: anonymous signup, username login through LoginXaml, and Facebook
 * login through a modal FBLoginPage. Signup creates an anonymous user, fades out the page's
 * elements and opens the next page chosen by the server call's result. Facebook login subscribes
 * to FBLoginPage's static events before showing it. Both event handlers unsubscribe and close the
 * modal, and a successful login also sets the gym from the user's team before opening HomeXaml.
 * OnAppearing restores the elements that signup faded out.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PokeNotifier
{
    public partial class StartXaml : ContentPage
    {
        public StartXaml()
        {
			NavigationPage.SetHasNavigationBar(this, false);

            Initialize();
        }

        

		protected void Initialize()
		{
            InitializeComponent();
            BackgroundColor = (Color)App.Instance.Resources["bluePrimary"];
		}

		protected override async void OnAppearing()
        {
			// Signing up faded them out, so coming back shows them again. There is a 300 ms pause,
			// then each element scales in only after the previous one has finished.
			label1.Opacity = label2.Opacity = buttonStack1.Opacity = 1;
			await Task.Delay(300);

			await label1.ScaleTo(1.0, (uint)App.AnimationSpeed, Easing.SinIn);
            await label2.ScaleTo(1.0, (uint)App.AnimationSpeed, Easing.SinIn);
			await buttonStack1.ScaleTo(1.0, (uint)App.AnimationSpeed, Easing.SinIn);

		}

		private async void signupClicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.Loading("Contacting server...");
            // The returned flag picks the next page: true opens RegisterXaml with isUpdate set,
            // and false opens HomeXaml.
            bool isRegisteredUser = await App.ParseManager.CreateAnonUser();

            // The success toast appears whatever value the flag has.
            Acr.UserDialogs.UserDialogs.Instance.ShowSuccess("Success!", 2000);

			await label1.FadeTo(0, (uint)App.AnimationSpeed, Easing.SinIn);
            await label2.FadeTo(0, (uint)App.AnimationSpeed, Easing.SinIn);
			await buttonStack1.FadeTo(0, (uint)App.AnimationSpeed, Easing.SinIn);

            if (isRegisteredUser)
            {
                RegisterXaml register = new RegisterXaml();
				register.isUpdate = true;

				await Navigation.PushAsync(register);
            }
            else
            {
                HomeXaml home = new HomeXaml();
                await Navigation.PushAsync(home);
            }

		}

		async void loginClicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new LoginXaml());
		}

		// The Facebook page reports through its static events, so they are handled only while it
		// is open.
		async void fbLoginClicked(object sender, EventArgs e)
		{
			// Each click adds the handlers again, so both outcome handlers call stopFBLogin;
			// without that, a second attempt would run every handler twice.
			FBLoginPage.LoginSucceeded += fbLoginSucceeded;
			FBLoginPage.LoginCancelled += fbLoginCancelled;
			await Navigation.PushModalAsync(new FBLoginPage());
		}

		void stopFBLogin()
		{
			FBLoginPage.LoginSucceeded -= fbLoginSucceeded;
			FBLoginPage.LoginCancelled -= fbLoginCancelled;
		}

		async void fbLoginSucceeded(object sender, EventArgs e)
		{
			stopFBLogin();
			await Navigation.PopModalAsync();
			// The team is read from the current user after the modal closes and before HomeXaml is
			// pushed, the same order the login page uses.
			Constants.setGym(App.ParseManager.getCurrentUser().team);
			await Navigation.PushAsync(new HomeXaml());
		}

		async void fbLoginCancelled(object sender, EventArgs e)
		{
			stopFBLogin();
			await Navigation.PopModalAsync();
		}
    }
}
