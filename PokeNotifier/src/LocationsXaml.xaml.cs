using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PokeNotifier
{
    public partial class LocationsXaml : ContentPage
    {
        public LocationsXaml()
        {
            InitializeComponent();
        }
        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The selection is cleared once the page is opened, so the same row can be tapped again;
            // clearing it brings a null here, which opens nothing.
            Location location = e.SelectedItem as Location;
            if (location == null) return;
            LocationDetailXaml page = new LocationDetailXaml(location);
            Navigation.PushAsync(page);
            listview.SelectedItem = null;
        }

        public void NavToAdd(object sender, System.EventArgs e)
        {
            // Null opens the detail page empty, for entering a new place.
            LocationDetailXaml page = new LocationDetailXaml(null);
            Navigation.PushAsync(page);
        }

        /// <summary>
        /// Runs on every appearance, so coming back from a detail page reloads the list. When the
        /// server can't be reached, its error shows and the list stays as it was.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                listview.ItemsSource = await App.ParseManager.GetAllLocationsAsync();
            }
            catch (System.Exception exe)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowError(exe.Message, 2000);
            }
            loadingView.IsRunning = false;
            loadingView.IsEnabled = false;
        }
    }
}
