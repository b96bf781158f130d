// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the phone's position is the environment
// variable PHONE_POSITION ("lat,lng"), read at each call; without it there is no geolocation.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) => Position = position;

        public Position Position { get; }
    }

    public interface IGeolocator
    {
        event EventHandler<PositionEventArgs> PositionChanged;
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds = -1, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new PhoneGeolocator();
    }

    sealed class PhoneGeolocator : IGeolocator
    {
        // Raised only while listening, and nothing here starts listening.
        public event EventHandler<PositionEventArgs> PositionChanged { add { } remove { } }

        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => Read() != null;
        public bool IsGeolocationEnabled => Read() != null;

        public Task<Position> GetPositionAsync(int timeoutMilliseconds = -1, CancellationToken? token = null, bool includeHeading = false)
        {
            Position position = Read();
            return token?.IsCancellationRequested == true ? Task.FromCanceled<Position>(token.Value)
                : position != null ? Task.FromResult(position)
                : Task.FromException<Position>(new InvalidOperationException("No position: PHONE_POSITION (lat,lng) is not set."));
        }

        // Not listening, so nothing to stop.
        public Task<bool> StopListeningAsync() => Task.FromResult(false);

        static Position Read()
        {
            string[] parts = Environment.GetEnvironmentVariable("PHONE_POSITION")?.Split(',');
            if (parts?.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude)
                && Math.Abs(latitude) <= 90 && Math.Abs(longitude) <= 180)
            {
                return new Position { Latitude = latitude, Longitude = longitude };
            }
            return null;
        }
    }
}
