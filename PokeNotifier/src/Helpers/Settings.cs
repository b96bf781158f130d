using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace PokeNotifier.Helpers
{
  /// <summary>
  /// This is the Settings static class that can be used in your Core solution or in any
  /// of your client applications. All settings are laid out the same exact way with getters
  /// and setters. 
  /// </summary>
  public static class Settings
  {
    /// <summary>
    /// The stored keys are fixed strings; changing one makes earlier saved values unreachable. The
    /// active location's name is kept under activeLocationKey whatever the phone's language; it
    /// is the English text that was its key before, so a name saved on an English phone is found.
    /// </summary>
    private const string activeLocationKey = "No active location";
    private const string activeLocationLatitudeKey = "latitude_key";
    private const string activeLocationLongitudeKey = "longitude_key";

    private static ISettings AppSettings
    {
      get
      {
        return CrossSettings.Current;
      }
    }

    public static string ActiveLocation
    {
      get
      {
        // Getter and setter use the same fixed key; the default is the resource string in the
        // phone's language.
        return AppSettings.GetValueOrDefault<string>(activeLocationKey, AppResources.AppResources.noActiveLocation);
      }
      set
      {
        AppSettings.AddOrUpdateValue<string>(activeLocationKey, value);
        // Subscribers must use the string sender type and the "LocChanged" message to receive the
        // new value.
        MessagingCenter.Send("LocChanged", "LocChanged", value); 
      }
    }

    /// <summary>
    /// Returns 0 when no latitude has been stored yet.
    /// </summary>
    public static double ActiveLocationLatitude
    {
      get
      {
        return AppSettings.GetValueOrDefault<double>(activeLocationLatitudeKey, 0);
      }
      set
      {
        AppSettings.AddOrUpdateValue<double>(activeLocationLatitudeKey, value);
      }
    }

    /// <summary>
    /// Returns 0 when no longitude has been stored yet.
    /// </summary>
    public static double ActiveLocationLongitude
    {
      get
      {
        return AppSettings.GetValueOrDefault<double>(activeLocationLongitudeKey, 0);
      }
      set
      {
        AppSettings.AddOrUpdateValue<double>(activeLocationLongitudeKey, value);
      }
    }
  }
}
