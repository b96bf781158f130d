/*
 * Lets the user pick a gym location on a Google map and hands it to the detail page. Nearby gyms
 * from App.ParseManager load around the device position from setMap, then from position changes or
 * map taps while no load has succeeded. objectsShowing, shared by those paths, keeps a second set
 * of pins from being added. Taps, drags and pin selection each write coordinates into gym, and
 * GoToDetails passes gym on only once both are non-zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using PokeNotifier.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace PokeNotifier {
  public partial class GymAttackXaml : ContentPage {

    public Gym gym { get; set; }
    /// <summary>
    /// One draggable pin reused for every tap and drag; it is added to the map only once.
    /// </summary>
    readonly Pin _pokeGym = new Pin {
      Type = PinType.Place, Label = AppResources.AppResources.DragMe, IsDraggable = true,
      Icon = BitmapDescriptorFactory.FromBundle("gym.png")
    };
    /// <summary>
    /// Stays true until the first map tap adds _pokeGym.
    /// </summary>
    bool firstTime { get; set; }
    bool objectsShowing { get; set; }

    public GymAttackXaml() {
      InitializeComponent();
      gym = new Gym();
      firstTime = true;
      objectsShowing = false;
      setMap();

    }

    public void GoToDetails(object sender, EventArgs e) {
      // Zero means no point was chosen yet, so a point exactly on the equator or prime meridian is
      // refused too.
      if (gym.latitude == 0 || gym.longitude == 0) {
        UserDialogs.Instance.Alert(AppResources.AppResources.gymDialogError, AppResources.AppResources.gymDialogErrorTitle, AppResources.AppResources.Oke);
        return;
      }
      GymAttackDetailXaml page = new GymAttackDetailXaml();
      page.gym = gym;
      Navigation.PushAsync(page);
    }

    async void setMap() {
      // A failure anywhere here is swallowed: the map keeps its region, and gyms wait for a
      // position change or a tap to load.
      try {
        await Task.Delay(800);
        IGeolocator locator = CrossGeolocator.Current;
        // Every position update raised later retries the gym load while none has succeeded.
        locator.PositionChanged += Locator_PositionChanged;
        locator.DesiredAccuracy = 50;
        Plugin.Geolocator.Abstractions.Position devicePosition = await locator.GetPositionAsync(-1);
        Position position = new Position(devicePosition.Latitude, devicePosition.Longitude);
        showStops(position);
        // Centers on the device with a 200 m radius.
        this.map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(200)), true);
      } catch { }
    }

    void Locator_PositionChanged(object sender, PositionEventArgs e) {
      if (!objectsShowing) {
        Position position = new Position(e.Position.Latitude, e.Position.Longitude);
        showStops(position);
      }
    }
    protected override async void OnDisappearing() {
      base.OnDisappearing();
      // Also runs when the detail page is pushed on top of this one.
      await CrossGeolocator.Current.StopListeningAsync();
    }


    async void showStops(Position gregion) {
      // Set as a load starts, so the initial load, a position change or a map tap adds no second
      // set of pins; a failed load clears it, so later position changes or map taps try again.
      if (objectsShowing) return;
      objectsShowing = true;
      UserDialogs.Instance.Loading(AppResources.AppResources.gymLoadingDialog, null, null, true);
      try {
        Pos pos = new Pos(gregion.Latitude, gregion.Longitude);
        List<MapPin> nearbyPins = await App.ParseManager.getMapPins(pos, false);
        foreach (MapPin pin in nearbyPins) {
          Position ppos = new Position(pin.poke_lat, pin.poke_lng);
          Xamarin.Forms.GoogleMaps.Pin stop = new Xamarin.Forms.GoogleMaps.Pin {
            Type = PinType.Place, Label = pin.poke_title, Position = ppos,
            Icon = BitmapDescriptorFactory.FromBundle("gym.png")
          };

          // Each successful load adds pins and none are removed, which is why objectsShowing must
          // block repeat loads.
          this.map.Pins.Add(stop);
        }
        UserDialogs.Instance.ShowSuccess(AppResources.AppResources.gymLoadedDialog);
        UserDialogs.Instance.Toast(AppResources.AppResources.gymLoadedToast, TimeSpan.FromSeconds(4));


      } catch {
        objectsShowing = false;
        UserDialogs.Instance.ShowError(AppResources.AppResources.gymLoadErrorDialog);
        UserDialogs.Instance.Toast(AppResources.AppResources.gymFailedToast, TimeSpan.FromSeconds(4));
      }


    }



    void Handle_PinDragEnd(object sender, PinDragEventArgs e) {
      // Among the pins created here only _pokeGym is draggable, so its drop point becomes the gym
      // location.
      _pokeGym.Position = e.Pin.Position;
      gym.latitude = e.Pin.Position.Latitude;
      gym.longitude = e.Pin.Position.Longitude;
    }

    async void Handle_MapClicked(object sender, MapClickedEventArgs e) {
      // A tap also retries loading gyms around the device position while none have loaded yet.
      // A position that fails or takes over 10 s leaves the gyms unloaded, and the tap still
      // chooses its point.
      if (CrossGeolocator.Current.IsGeolocationEnabled && !objectsShowing) {
        try {
          Plugin.Geolocator.Abstractions.Position mPosition = await CrossGeolocator.Current.GetPositionAsync(10000);
          Position position = new Position(mPosition.Latitude, mPosition.Longitude);
          showStops(position);
        } catch { }
      }
      // Every tap moves the draggable pin and the gym to the tapped point, whether or not gyms
      // loaded.
      _pokeGym.Position = e.Point;
      gym.latitude = e.Point.Latitude;
      gym.longitude = e.Point.Longitude;
      // The first tap adds the pin; later taps only move it.
      if (firstTime) {
        firstTime = false;
        map.Pins.Add(_pokeGym);
      }
    }

    void Handle_SelectedPinChanged(object sender, SelectedPinChangedEventArgs e) {
      // Selecting a loaded gym pin also takes its coordinates. On deselection SelectedPin is null,
      // the access throws, and the catch leaves the last coordinates unchanged.
      try {
        gym.latitude = e.SelectedPin.Position.Latitude;
        gym.longitude = e.SelectedPin.Position.Longitude;
      } catch { }
    }

  }
}
