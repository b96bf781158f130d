/*
 * Login page: when both fields hold text, it logs in through App.ParseManager, sets the gym from
 * the logged-in user's team, fades out the form and pushes HomeXaml. A failure at any step inside
 * the try shows an error toast and leaves the user on this page. OnAppearing makes the faded
 * elements visible again when the page returns.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Acr.UserDialogs;
using PokeNotifier.AppResources;

namespace PokeNotifier
{
    public partial class LoginXaml : ContentPage
    {
        public LoginXaml()
        {
			NavigationPage.SetHasNavigationBar(this, false);

			Initialize();
        }

        

        void Initialize()
        {
            InitializeComponent();
            BackgroundColor = (Color)App.Instance.Resources["bluePrimary"];
        }

		async void Handle_Clicked(object sender, EventArgs e)
		{
            // Whitespace-only input counts as empty, so the server is not contacted and only an
            // alert is shown.
            if (string.IsNullOrWhiteSpace(txtUsername.Text) || string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                await DisplayAlert(AppResources.AppResources.dialogErrorTitle, AppResources.AppResources.dialogErrorText, AppResources.AppResources.Oke);
            }
            else
            {
                try
                {
                    UserDialogs.Instance.Loading(AppResources.AppResources.loginLoadingDialog);

                    await App.ParseManager.LoginUserAsync(txtUsername.Text, txtPassword.Text);

					// The current user is read only after LoginUserAsync has completed, because
					// the team passed to setGym comes from it.
					User currentUser = App.ParseManager.getCurrentUser();
					Constants.setGym(currentUser.team);

					UserDialogs.Instance.ShowSuccess(AppResources.AppResources.loginSuccessDialog, 2000);
				
					// The two fades run one after the other, and each is awaited before navigation
					// starts.
					await aliasBox.FadeTo(0, (uint)App.AnimationSpeed, Easing.SinIn);
					await buttonStack.FadeTo(0, (uint)App.AnimationSpeed, Easing.SinIn);

                    HomeXaml home = new HomeXaml();
                    await Navigation.PushAsync(home);
                }
                catch (Exception ex)
                {
					// Any exception from the login call, the user lookup, the fades or the
					// navigation ends up here.
					UserDialogs.Instance.ShowError(AppResources.AppResources.loginErrorDialog, 2000);
                }
            }
		}

        protected override async void OnAppearing()
        {
            // Logging in faded them out, so coming back shows them again. There is a 300 ms pause
            // before the scale-ins, which run in sequence.
            aliasBox.Opacity = buttonStack.Opacity = 1;
            await Task.Delay(300);

            await aliasBox.ScaleTo(1.0, (uint)App.AnimationSpeed, Easing.SinIn);
            await buttonStack.ScaleTo(1.0, (uint)App.AnimationSpeed, Easing.SinIn);
        }

    }
}
