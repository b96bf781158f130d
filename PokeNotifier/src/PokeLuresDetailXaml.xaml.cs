/*
 * A detail page where the user picks who to notify about a lure and for how many minutes, saves
 * it, then may share a map link or leave. The constructor fills the minute picker with 1 to 30,
 * and picking a value enables the notify button. notifyTrainers writes the audience and expiry
 * into the lure property, so that property must be set before the button is tapped, then saves it
 * through App.ParseManager. A failed save shows the error and re-enables the button.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Share;

namespace PokeNotifier
{
    public partial class PokeLuresDetailXaml : ContentPage
    {
        public PokeLuresDetailXaml()
        {
            InitializeComponent();

            BackgroundColor = (Color)App.Instance.Resources["grayLight"];

            // Picker index i-1 holds i minutes, which is why the expiry adds SelectedIndex + 1.
            for (int i = 1; i <= 30; i++)
            {
                TimeLeftPicker.Items.Add(i.ToString());
            }

        }

        public Lure lure { get; set; }

        void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Notify turns on once a minute count is picked.
            btn_notify.IsEnabled = true;
        }

        private async void notifyTrainers(object sender, EventArgs e)
        {

            // Turned off so the lure cannot be saved twice while the save is running.
            btn_notify.IsEnabled = false;

            UserDialogs.Instance.Loading(AppResources.AppResources.NotifyingTrainers, null, null, true);

            // Segment 0 targets the user's own team and segment 1 everyone; any other segment
            // leaves notify as it was.
            switch (SegControl.SelectedSegment)
            {
                case 0:
                    lure.notify = Constants.myTeam;
                    break;
                case 1:
                    lure.notify = "*";
                    break;
            }
            DateTime now = DateTime.Now;
            DateTime uniNow = now.ToUniversalTime();
            // Stored in UTC, e.g. picker index 4 gives now plus 5 minutes; Lure.makePokeCard
            // converts it back with ToLocalTime.
            lure.exp_date = uniNow.AddMinutes(TimeLeftPicker.SelectedIndex + 1);

            // A lure that can't be saved shows the error in the loading dialog's place, and notify
            // takes taps again.
            try
            {
                await App.ParseManager.SaveLureAsync(lure);
            }
            catch (Exception exe)
            {
                UserDialogs.Instance.ShowError(exe.Message, 2000);
                btn_notify.IsEnabled = true;
                return;
            }

            UserDialogs.Instance.ShowSuccess(AppResources.AppResources.NotifiedSuccess, 2000);

            string action = await UserDialogs.Instance.ActionSheetAsync(AppResources.AppResources.AfterNotifiedAction, AppResources.AppResources.GoBack, AppResources.AppResources.Share);

            if (action == AppResources.AppResources.Share)
            {

                // Invariant culture keeps a dot as decimal separator on every device locale, so
                // the comma joining latitude and longitude stays unambiguous.
                var lati = lure.latitude.ToString(CultureInfo.InvariantCulture); var longit = lure.longitude.ToString(CultureInfo.InvariantCulture);
                var coord = lati + "," + longit;
                var msg = AppResources.AppResources.lureShareText + " " + lure.exp_date.ToLocalTime();
                // The map query puts the coordinates first and the share text with local expiry
                // time in parentheses as the pin label.
                var url = string.Format("http://maps.google.com/maps?q=loc:{0}({1})", coord, msg);

                await CrossShare.Current.ShareLink(url, msg, AppResources.AppResources.SharedOn + " Pogozam");
            }
            else if (action == AppResources.AppResources.GoBack)
            {
                await Task.Delay(300);
                await Navigation.PopAsync();
            }
        }
    }
}
