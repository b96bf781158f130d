/*
 * A page that registers or updates the user's profile. Typing enables the register button at three
 * characters. OnAppearing swaps in update texts when isUpdate is true and then scales the page
 * elements in one by one. The register click updates the user only when isUpdate is set, and
 * whenever a current user exists it stores the user's team through Constants.setGym and opens
 * HomeXaml.
 */
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;
using PokeNotifier.AppResources;

namespace PokeNotifier
{
    public partial class RegisterXaml : ContentPage
    {
        public RegisterXaml()
        {
            // The navigation bar is hidden for this page.
            NavigationPage.SetHasNavigationBar(this, false);
            Initialize();
        }

        public bool isUpdate { get; set; }

        void Initialize()
        {
            InitializeComponent();
            BackgroundColor = (Color)App.Instance.Resources["bluePrimary"];
        }

        async void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // If Text is null, Length throws; the empty catch swallows it and the button keeps
                // its previous state.
                if (usernameEntry.Text.Length >= 3)
                {
                    btnRegister.IsEnabled = true;
                }
                else
                {
                    btnRegister.IsEnabled = false;
                }
            }
            catch
            {
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // isUpdate is read here, so it has to be set before the page appears.
            if (isUpdate)
            {
                welcomeText.Text = AppResources.AppResources.UpdateText + AppResources.AppResources.registerFirstScreenText;
                btnRegister.Text = AppResources.AppResources.registerFBSave;
            }
            await Task.Delay(300);
            // Each animation is awaited, so the four elements scale in one after another rather
            // than together.
            await this.label1.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
            await this.aliasBox.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
            await this.label3.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
            await this.buttonStack.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
        }

        async void OnRegisterButtonClicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.Loading(AppResources.AppResources.registerLoading, null, null, true);

                // Without isUpdate no server call is made; the click only checks for an existing
                // current user.
                if (isUpdate)
                {
                    await App.ParseManager.UpdateUserAsync(usernameEntry.Text, SegControl.SelectedText);
                }

                if (App.ParseManager.getCurrentUser() != null)
                {
                    UserDialogs.Instance.ShowSuccess(AppResources.AppResources.loginSuccessDialog, 2000);

                    await Task.Delay(300);
                    // The team is stored before HomeXaml is created.
                    Constants.setGym(App.ParseManager.getCurrentUser().team);
                    HomeXaml home = new HomeXaml();
                    await Navigation.PushAsync(home);
                }

            }
            catch (Exception exe)
            {
                // The whole exception text, stack trace included, is shown, not just the message.
                UserDialogs.Instance.ShowError(exe.ToString(), 2000);
            }
        }
    }
}
