using System;
using Xamarin.Forms;

namespace PokeNotifier
{
	public partial class WantedPokemonTableXaml : ContentPage
	{
		public WantedPokemonTableXaml ()
		{
			InitializeComponent ();
		}

	    protected override async void OnAppearing()
	    {
	        base.OnAppearing();

	        // Runs on every appearance, so the list is fetched again after navigating back. The
	        // spinner stops only once the fetch finishes; when the server can't be reached, its
	        // error shows and the list stays as it was.
	        try
	        {
	            listview.ItemsSource = await App.ParseManager.GetWantedPokemonsAsync();
	        }
	        catch (Exception exe)
	        {
	            Acr.UserDialogs.UserDialogs.Instance.ShowError(exe.Message, 2000);
	        }
            loadingView.IsRunning = false;
	        loadingView.IsEnabled = false;
	        
        }

        async void tracker_toggle(object sender, ToggledEventArgs e)
        {
            var switchtoggle = (Switch)sender;
            // Each switch is bound to its row's WantedPokemon. That item's tracked flag decides
            // between saving and deleting.
            var wp = (WantedPokemon) switchtoggle.BindingContext;

            if (wp.tracked)
            {
                // When the server can't be reached, its error shows and nothing is saved.
                try
                {
                    await App.ParseManager.SaveWantedPokemon(wp);
                }
                catch (Exception exe)
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowError(exe.Message, 2000);
                }
            }
            else
            {
                await App.ParseManager.DeleteWantedPokemonAsync(wp);
            }
            
        }
    }
}
