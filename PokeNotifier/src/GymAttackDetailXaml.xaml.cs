/*
 * Collects an attack level from 1 to 15 and a date and time for a gym handed in by the previous
 * page, saves it through App.ParseManager, then offers to share a map link or go back. The
 * constructor fills the picker and bounds the date. Handle_SelectedIndexChanged enables the notify
 * button. notifyTrainers writes the level and the UTC time into gym before saving, so gym must be
 * set before the button is used.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Plugin.Settings;
using PokeNotifier.AppResources;
using Xamarin.Forms;

namespace PokeNotifier {
  public partial class GymAttackDetailXaml : ContentPage {
    public Gym gym { get; set; }

    public GymAttackDetailXaml() {
      InitializeComponent();
      this.BackgroundColor = (Color)App.Instance.Resources["grayLight"];

      // Level N sits at index N-1, so notifyTrainers adds 1 back: index 0 gives level 1, index 14
      // gives level 15.
      for (int i = 1; i <= 15; i++) {
        GymLevelPicker.Items.Add(i.ToString());
      }
      // Only the date is bounded; an earlier time on today's date can still be chosen.
      this.planDate.SetValue( DatePicker.MinimumDateProperty, DateTime.Now);
      
    }

    void Handle_SelectedIndexChanged(object sender, EventArgs e) {
      // Once a level is picked SelectedIndex is at least 0, so the saved level is 1 or more.
      this.btnNotify.IsEnabled = true;
    }

    async void notifyTrainers(object sender, EventArgs e) {
      UserDialogs.Instance.Loading(AppResources.AppResources.NotifyingTrainers, null, null, true);
      // The picked day at midnight plus the time of day: 18:30 on the time picker gives that day
      // at 18:30 local, which is stored as UTC next.
      DateTime inputDate = planDate.Date + planTime.Time;
      gym.gym_level = GymLevelPicker.SelectedIndex + 1;
      gym.date = inputDate.ToUniversalTime();
      // A gym attack that can't be saved shows the error in the loading dialog's place.
      try {
        await App.ParseManager.SaveGymAsync(gym);
      } catch (Exception exe) {
        UserDialogs.Instance.ShowError(exe.Message, 2000);
        return;
      }
      UserDialogs.Instance.ShowSuccess(AppResources.AppResources.NotifiedSuccess);
      
      string result = await UserDialogs.Instance.ActionSheetAsync(AppResources.AppResources.AfterNotifiedAction, AppResources.AppResources.GoBack, AppResources.AppResources.Share);
        // Any other answer, such as a dismissed sheet, matches neither text and leaves the page
        // open.
        if(result == AppResources.AppResources.Share) {
        // Invariant culture keeps '.' as the decimal mark, so the pair reads like "52.37,4.89"
        // even where the locale writes decimal commas.
        string latlng = gym.latitude.ToString(CultureInfo.InvariantCulture) + "," + gym.longitude.ToString(CultureInfo.InvariantCulture);
        var title = AppResources.AppResources.gymShareText + " " + gym.date.ToLocalTime();
        var url = "http://maps.google.com/maps?q=loc:" + latlng + " (" + title + ")";
        await Plugin.Share.CrossShare.Current.ShareLink(url, title, AppResources.AppResources.SharedOn + " Pogozam");
      } else if(result == AppResources.AppResources.GoBack) {
      await Navigation.PopAsync();
      }
  }
  }
}
