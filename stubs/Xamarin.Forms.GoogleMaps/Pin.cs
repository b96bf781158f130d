// Stand-in for Xamarin.Forms.GoogleMaps: pins, positions, regions and the map's event arguments.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        /// <summary>
        /// The values are kept as given, where the library's Position clamps latitude to -90..90
        /// and wraps longitude into -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => FormattableString.Invariant($"{Latitude},{Longitude}");
    }

    public struct Distance
    {
        public double Meters { get; private set; }

        public static Distance FromMeters(double meters) => new Distance { Meters = meters };
    }

    public sealed class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) =>
            new MapSpan { Center = center, Radius = radius };
    }

    // A marker image, named by the app bundle's file it comes from.
    public sealed class BitmapDescriptor
    {
        public string BundleName { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName) =>
            new BitmapDescriptor { BundleName = bundleName ?? throw new ArgumentNullException(nameof(bundleName)) };
    }

    /// <summary>
    /// A plain class, so changing a pin raises no property change, unlike the library's bindable
    /// Pin.
    /// </summary>
    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public Position Position { get; set; }
        public bool IsDraggable { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point) => Point = point;

        public Position Point { get; }
    }

    public sealed class PinDragEventArgs : EventArgs
    {
        public PinDragEventArgs(Pin pin) => Pin = pin;

        public Pin Pin { get; }
    }

    public sealed class SelectedPinChangedEventArgs : EventArgs
    {
        public SelectedPinChangedEventArgs(Pin selectedPin) => SelectedPin = selectedPin;

        public Pin SelectedPin { get; }
    }
}
