/*
 * Shows a map page where the user picks a point for a lure, either by tapping, by dragging the
 * pin, or by selecting a pin. Each of these writes the point's coordinates into lure, and
 * AddPokeLure hands lure on to a detail page. The constructor starts setMap without waiting for
 * it. setMap reads the device position, loads nearby stops as pins through showStops and centres
 * the map there. objectsShowing is the state shared by showStops, map taps and position changes:
 * it lets at most one set of stops load at a time and leaves later taps free to retry after a
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using PokeNotifier;
using PokeNotifier.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace PokeNotifier {
	public partial class PokeLuresXaml : ContentPage {
		public Lure lure { get; set; }
		/// <summary>
		/// This is the single pin for the picked point. It is added to the map on the first tap
		/// only and is moved by later taps.
		/// </summary>
		readonly Pin _pokeLure = new Pin (){
			Type = PinType.Place,
			Label = AppResources.AppResources.DragMe,
			IsDraggable = true
		};
		/// <summary>
		/// Stays true until the first map tap adds _pokeLure, so that pin is added once.
		/// </summary>
		bool firstTime { get; set; }
		/// <summary>
		/// Set as stops start loading; map taps then stop reloading them.
		/// </summary>
		bool objectsShowing { get; set; }

		public PokeLuresXaml ()
		{
			InitializeComponent ();
			lure = new Lure ();
			_pokeLure.Icon = getIcon ();
			firstTime = true;
			objectsShowing = false;
			setMap ();
		}
		private BitmapDescriptor getIcon (){
			return BitmapDescriptorFactory.FromBundle("pokestop.png");
		}
		public void AddPokeLure(object sender, EventArgs e) {
			// A coordinate of exactly 0 counts as no point picked, so the alert shows and
			// navigation is skipped.
			if (lure.latitude == 0 || lure.longitude == 0) {
				Acr.UserDialogs.UserDialogs.Instance.Alert (
					AppResources.AppResources.lureDialogError,
					AppResources.AppResources.lureDialogErrorTitle,
					AppResources.AppResources.Oke
				);
				return;
			}
			// The detail page receives this same lure object, and PushAsync is not awaited.
			var detailsmaps = new PokeLuresDetailXaml ();
			detailsmaps.lure = lure;
			Navigation.PushAsync (detailsmaps);
		}

		protected async override void OnDisappearing ()
		{
			base.OnDisappearing ();
			var locator = CrossGeolocator.Current;
			await locator.StopListeningAsync ();

		}
		private async void setMap() {
			try {
				// Waits 800 ms before querying the location. Any failure in this method is
				// swallowed, leaving the map unmoved.
				await Task.Delay (800);
				IGeolocator locator = CrossGeolocator.Current;
				locator.DesiredAccuracy = 50;
				Xamarin.Forms.GoogleMaps.Position gregion;
				Plugin.Geolocator.Abstractions.Position position = await locator.GetPositionAsync ();
				gregion = new Position (position.Latitude, position.Longitude);
				// showStops is not awaited, so the map moves to a 200 m radius around the position
				// while the stops are still loading.
				showStops (gregion);
				map.MoveToRegion (
					MapSpan.FromCenterAndRadius (
						gregion, Distance.FromMeters (200)
					)
				);
			} catch {

			}
		}
		/// <summary>
		/// Loads stops around the new position only while none are loaded or loading.
		/// </summary>
		private void Locator_PositionChanged (object sender, PositionEventArgs e){
			if (!objectsShowing) {
				Xamarin.Forms.GoogleMaps.Position gregion = new Position (e.Position.Latitude, e.Position.Longitude);
				showStops (gregion);
			}
		}
		private async void showStops(Xamarin.Forms.GoogleMaps.Position gregion) {
			// Set as a load starts, so a second call meanwhile adds no second set of stops; a failed
			// load clears it, so the next map tap tries again.
			if (objectsShowing) return;
			objectsShowing = true;
			Acr.UserDialogs.UserDialogs.Instance.Loading(AppResources.AppResources.lureLoadingDialog);
			try {
				Pos pos = new Pos (gregion.Latitude, gregion.Longitude);
				// Each returned stop becomes a non-draggable pin with the stop's title at its
				// coordinates.
				List<MapPin> pokeStops = await App.ParseManager.getMapPins(pos, true);
				foreach (MapPin pokeStop in pokeStops) {
					var position = new Position(pokeStop.poke_lat, pokeStop.poke_lng);
					var pin = new Pin {
						Type = PinType.Place,
						Label = pokeStop.poke_title,
						Position = position,
						Icon = BitmapDescriptorFactory.FromBundle("pokestop.png")
					};
					map.Pins.Add (pin);
				}
				// On success a dialog shows for 2000 ms, then a toast shows for 4 s.
				Acr.UserDialogs.UserDialogs.Instance.ShowSuccess(AppResources.AppResources.lureLoadedDialog,2000);
				Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.AppResources.lureLoadedToast, TimeSpan.FromSeconds(4));

			} catch {
				objectsShowing = false;
				Acr.UserDialogs.UserDialogs.Instance.ShowError(AppResources.AppResources.lureLoadErrorDialog,2000);
				Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.AppResources.lureFailedToast, TimeSpan.FromSeconds(4));
			}
		}
		/// <summary>
		/// Of the pins shown here, only _pokeLure is draggable. Its final position becomes the
		/// lure's position.
		/// </summary>
		void Handle_PinDragEnd (object sender, PinDragEventArgs e)
		{
			lure.latitude = e.Pin.Position.Latitude;
			lure.longitude = e.Pin.Position.Longitude;
		}
		async void Handle_MapClicked (object sender, MapClickedEventArgs e)
		{
			// Retries loading stops from the device position while none have been loaded. A
			// position that fails or takes over 10 s leaves them unloaded, and the tap still picks
			// its point.
			if (CrossGeolocator.Current.IsGeolocationEnabled && !objectsShowing) {
				try {
					IGeolocator locator = CrossGeolocator.Current;
					Plugin.Geolocator.Abstractions.Position position = await locator.GetPositionAsync (10000);
					Xamarin.Forms.GoogleMaps.Position gregion = new Position (position.Latitude, position.Longitude);
					showStops (gregion);
				} catch {
				}
			}

			// The picked point moves even if the stop reload above was skipped, failed or is still
			// running.
			_pokeLure.Position = e.Point;
			lure.latitude = e.Point.Latitude;
			lure.longitude = e.Point.Longitude;
			if (firstTime) {
				firstTime = false;
				map.Pins.Add (_pokeLure);
			}

		}

		/// <summary>
		/// Copies the selected pin's position into lure. Any exception, such as one from a null
		/// SelectedPin, is swallowed and lure keeps its previous values.
		/// </summary>
		void Handle_SelectedPinChanged (object sender, SelectedPinChangedEventArgs e)
		{
			try { 
				lure.latitude = e.SelectedPin.Position.Latitude;
				lure.longitude = e.SelectedPin.Position.Longitude;
			} catch { 
			}
		}
	}
}
