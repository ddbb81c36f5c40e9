// Stand-in for the Plugin.Geolocator package (device stand-in): the position comes from GEOLOCATOR_POSITION ("lat,lon"), read on every call.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new EnvironmentGeolocator();
    }

    internal sealed class EnvironmentGeolocator : IGeolocator
    {
        public const string VariableName = "GEOLOCATOR_POSITION";

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => TryReadPosition(out _);

        public double DesiredAccuracy { get; set; } = 100;

        /// <summary>
        /// Timeout, token and includeHeading are ignored and the answer comes at once; the real
        /// plugin waits for a location fix and honours the timeout and cancellation.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!TryReadPosition(out var position))
            {
                throw new InvalidOperationException("geolocation disabled");
            }

            return Task.FromResult(position);
        }

        private static bool TryReadPosition(out Position position)
        {
            position = null;

            var text = Environment.GetEnvironmentVariable(VariableName);
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            var parts = text.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return false;
            }

            position = new Position(latitude, longitude);
            return true;
        }
    }
}
