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
            // A null here opens that same empty page.
            Location x = e.SelectedItem as Location;
            LocationDetailXaml ma = new LocationDetailXaml(x);
            Navigation.PushAsync(ma);
        }

        public void NavToAdd(object sender, System.EventArgs e)
        {
            // Null opens the detail page empty, for entering a new place.
            LocationDetailXaml ma = new LocationDetailXaml(null);
            Navigation.PushAsync(ma);
        }

        /// <summary>
        /// Runs on every appearance, so coming back from a detail page reloads the list.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            ListView list = listview;
            list.ItemsSource = (await App.ParseManager.GetAllLocationsAsync());
            list = null;
            loadingView.IsRunning = false;
            loadingView.IsEnabled = false;
        }
    }
}
