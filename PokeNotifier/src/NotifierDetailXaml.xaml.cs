/*
 * Shows one lure or gym card as a map page. The constructor stores the card and starts showMap
 * without awaiting it. After a short delay, showMap fills the labels, sets the shared pin's icon
 * and position, and centres the map on that pin. navWithExtMap reads the position that showMap
 * stored to open Apple Maps or Google Maps, so it depends on showMap having run first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using System.Net;
using PokeNotifier.AppResources;
using System.Threading.Tasks;

namespace PokeNotifier
{
    public partial class NotifierDetailXaml : ContentPage
    {
        public NotifierDetailXaml(PokeCard card)
        {
            InitializeComponent();
            this.card = card;
            showMap();
        }
        public PokeCard card
        {
            get;
            set;
        }
        Position objectPosition;
        void navWithExtMap(object sender, EventArgs e)
        {
            // ToString follows the current culture, which may write decimals with a comma, and the
            // map URL needs a dot; for example, 48,85 becomes 48.85.
            var latitude = objectPosition.Latitude.ToString().Replace(",", ".");
            var longitude = objectPosition.Longitude.ToString().Replace(",", ".");
            var position = latitude + "," + longitude;
            string type = card.Status == CardStatus.Lure ? "Lure" : "Gym";
            // On any platform other than iOS or Android, nothing is opened.
            switch (Device.OS)
            {
                case TargetPlatform.iOS:
                    Device.OpenUri(
                        new Uri(string.Format("http://maps.apple.com/?ll={0}&q={1}",
                            WebUtility.UrlEncode(position), type)));
                    break;
                case TargetPlatform.Android:
                    Device.OpenUri(
                        new Uri(string.Format("http://maps.google.com/maps?q=loc:{0}({1})", 
                            WebUtility.UrlEncode(position), type)));
                    break;
            }
        }
        async public void showMap()
        {
            // Because the constructor does not await this method, the page can appear before this
            // delay ends and the labels are filled.
            await Task.Delay(400);
            string distString = string.Empty;
            // Any status other than Lure is read as a gym, so card.gym must be set for those
            // cards.
            var user = card.Status == CardStatus.Lure ? card.lure.userName : card.gym.userName;
            lblUser.Text = AppResources.AppResources.ByUser + " " + user;
            // Counts above one get the plural text and exactly one gets the singular. A count of
            // zero leaves lblGoing unchanged.
            if (card.UsersGoing != 0 && card.UsersGoing > 1)
            {
                lblGoing.Text = card.UsersGoing.ToString() + " " + AppResources.AppResources.TrainersGoing;
            }
            if (card.UsersGoing != 0 && card.UsersGoing == 1)
            {
                lblGoing.Text = card.UsersGoing.ToString() + " " + AppResources.AppResources.TrainerGoing;
            }
            // A zero duration adds no minutes-left text, so the label then shows only the date.
            if (card.DurationInMinutes != 0)
            {
                var mins = card.DurationInMinutes;
                distString = mins.ToString() + " " + AppResources.AppResources.minLeft;
            }
            // The date is printed in the short "g" pattern. For example, with 15 minutes left, the
            // label reads the local date and time followed by 15 and the minLeft text.
            var dateCreated = card.DueDate.ToLocalTime();
            var dateString = dateCreated.ToString("g") + " " + distString;
            lblDate.Text = dateString;
            if (card.Status == CardStatus.Lure)
            {
                lblType.Text = "Lure details";
                _pin.Icon = BitmapDescriptorFactory.FromBundle("pokestop.png");
                objectPosition = new Position(card.lure.latitude, card.lure.longitude);
            }
            else
            {
                lblType.Text = "Gym details";
                _pin.Icon = BitmapDescriptorFactory.FromBundle("gym.png");
                objectPosition = new Position(card.gym.latitude, card.gym.longitude);
            }
            _pin.Position = objectPosition;
            // Centres the map on the pin with a 2000 m radius, and the move is animated.
            var mapCenter = MapSpan.FromCenterAndRadius(_pin.Position, Distance.FromMeters(2000));
            map.MoveToRegion(mapCenter, true);
            // The same _pin instance is added here, and showMap is called only once, from the
            // constructor.
            map.Pins.Add(_pin);
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            // Pauses briefly before closing the modal page.
            await Task.Delay(400);
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Shared pin whose icon and position are filled in by showMap before it is added to the
        /// map.
        /// </summary>
        Pin _pin = new Pin
        {
            Type = PinType.Place,
            Label = AppResources.AppResources.Details,
            IsDraggable = false
        };

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
