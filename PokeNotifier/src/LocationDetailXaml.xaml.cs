using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using PokeNotifier.Helpers;


namespace PokeNotifier
{
    public partial class LocationDetailXaml : ContentPage
    {
        public LocationDetailXaml(Location location)
        {
            InitializeComponent();
			BackgroundColor = (Color)App.Instance.Resources["grayLight"];
            Title = AppResources.AppResources.NewLocation;
            this.location = location;

            if (location == null)
                location = new Location(null);

            BindingContext = location;

            // A non-null id marks a location that is already stored. Only then can it be toggled
            // or removed.
            if (location.id != null)
            {
                Title = AppResources.AppResources.EditLocation;
                btnActivate.IsVisible = true;
                btnRemove.IsVisible = true;
                if (location.active == true) btnActivate.Text = AppResources.AppResources.DeActivate;
                else btnActivate.Text = AppResources.AppResources.Activate;
            }
        }

        public Location location { get; set; }

        protected override async void OnAppearing()
        {
        }
		
		async void Handle_TextChanged(object sender, TextChangedEventArgs e)
		{
	        // Save is enabled only while the name has at least three characters.
	        if(e.NewTextValue.Length>=3)
			{
				btnSave.IsEnabled = true;
			}
	        else
			{
				btnSave.IsEnabled = false;
			}
		}

        async void saveLocation(object sender, EventArgs e)
        {
            if (!CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled)
            {
                UserDialogs.Instance.Alert(AppResources.AppResources.LocDisText, AppResources.AppResources.LocDisTitle, AppResources.AppResources.Oke);
                return;
            }
			// Save stays disabled while the position is awaited, so repeated taps cannot start a
			// second save.
			btnSave.IsEnabled = false;

            UserDialogs.Instance.Loading(AppResources.AppResources.locSavingDialog, null, null, true, null);

            var locator = CrossGeolocator.Current;
            // Plugin.Geolocator takes this accuracy in metres.
            locator.DesiredAccuracy = 50;

            // A timeout of -1 waits for a fix with no time limit. A position that can't be had
            // saves nothing: the error shows in the loading dialog's place and Save takes taps again.
            Position position;
            try
            {
                position = await locator.GetPositionAsync(-1, null, false);
            }
            catch
            {
                UserDialogs.Instance.ShowError(AppResources.AppResources.LocDisText, 2000);
                btnSave.IsEnabled = true;
                return;
            }
			location = (Location)this.BindingContext;
			location.name = txtLocationName.Text;
			location.latitude = position.Latitude;
			location.longitude = position.Longitude;
			location.active = true;
			setSettingsLocation(location);
			// Every stored location is deactivated before this one is saved, so the saved location
			// ends up the only active one. Saving first would let this call switch it off again.
			// When the server can't be reached, its error shows and Save takes taps again.
			try
			{
				await App.ParseManager.DeactivateAllLocations();
				await App.ParseManager.SaveLocationAsync(location);
			}
			catch (Exception exe)
			{
				UserDialogs.Instance.ShowError(exe.Message, 2000);
				btnSave.IsEnabled = true;
				return;
			}
			UserDialogs.Instance.ShowSuccess(AppResources.AppResources.locSavedDialog, 2000);
        }

        async void activateLocation(object sender, EventArgs e)
        {
            // When the server can't be reached, its error shows in the dialog's place.
            try
            {
				// This runs before either branch, so switching this location off also leaves every
				// other location inactive.
				await App.ParseManager.DeactivateAllLocations();

				if (!location.active)     
                {
                    UserDialogs.Instance.Loading(AppResources.AppResources.locActivatingDialog, null, null, true, null);
                    location.active = true;
                    await App.ParseManager.SaveLocationAsync(location);
                    setSettingsLocation(location);
                    UserDialogs.Instance.ShowSuccess(AppResources.AppResources.Activated, 2000);
                    btnActivate.Text = AppResources.AppResources.DeActivate;
                }
                else
                {
                    UserDialogs.Instance.Loading(AppResources.AppResources.locDeactivatingDialog, null, null, true, null);
                    location.active = false;
                    // The settings are cleared before the deactivated state is saved.
                    setSettingsLocation();
                    await App.ParseManager.SaveLocationAsync(location);
                    UserDialogs.Instance.ShowSuccess(AppResources.AppResources.DeActivated, 2000);
                    btnActivate.Text = AppResources.AppResources.Activate;
                }
            }
            catch (Exception exe)
            {
                UserDialogs.Instance.ShowError(exe.Message, 2000);
            }
        }

        /// <summary>
        /// With no argument, the active location in settings is reset to coordinates 0,0 and the
        /// "no active location" text. Otherwise it mirrors the given location.
        /// </summary>
        void setSettingsLocation(Location location = null)
        {
            if (location == null)
            {
                Settings.ActiveLocationLatitude = 0;
                Settings.ActiveLocationLongitude = 0;
                Settings.ActiveLocation = AppResources.AppResources.noActiveLocation;
            }
            else
            {
                Settings.ActiveLocationLatitude = location.latitude;
                Settings.ActiveLocationLongitude = location.longitude;
                Settings.ActiveLocation = location.name;
            }
        }

        public async void removeLocation(object sender, EventArgs e)
        {
            // Settings are cleared before the delete when the removed location is the active one, so
            // it is no longer kept as the active one in settings; another active location stays.
            if (location.active) setSettingsLocation();
            await App.ParseManager.DeleteLocationAsync(location);
            await DisplayAlert(AppResources.AppResources.Done, AppResources.AppResources.locRemovedText, AppResources.AppResources.Oke);
            await Navigation.PopAsync();
        }
    }
}
