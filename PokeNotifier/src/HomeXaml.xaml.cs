using System;
using PokeNotifier.Helpers;
using Xamarin.Forms;

namespace PokeNotifier
{
    public partial class HomeXaml : ContentPage
    {
        public HomeXaml()
        {
            InitializeComponent();
            lblActiveLocation.Text = Settings.ActiveLocation;
            // Settings.ActiveLocation sends the new name whenever the active location changes.
            MessagingCenter.Subscribe<string, string>(this, "LocChanged", (sender, name) => lblActiveLocation.Text = name);
        }

        async void lureClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PokeLuresXaml());
        }

        async void gymClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new GymAttackXaml());
        }

        async void activitiesClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NotifierListPageXaml());
        }

        async void locationsClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LocationsXaml());
        }

        async void wantedClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new WantedPokemonTableXaml());
        }
    }
}
