// Stand-in for the Xamarin.Forms.Maps package (map renderer stand-in): a visible region, only the members this app calls.
using System;

namespace Xamarin.Forms.Maps
{
    public class MapSpan
    {
        // Metres in one degree of latitude, and in one degree of longitude at the equator.
        private const double MetersPerDegree = 111320.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        // Half the smaller of the two spans, in metres.
        public Distance Radius
        {
            get
            {
                var latitudeMeters = LatitudeDegrees * MetersPerDegree;
                var longitudeMeters = LongitudeDegrees * MetersPerDegree * LongitudeScale(Center.Latitude);
                return Distance.FromMeters(Math.Min(latitudeMeters, longitudeMeters) / 2.0);
            }
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2.0 * radius.Meters / MetersPerDegree;
            var longitudeDegrees = 2.0 * radius.Meters / (MetersPerDegree * LongitudeScale(center.Latitude));
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }

        // How much shorter a degree of longitude is at this latitude; kept away from zero near the poles.
        private static double LongitudeScale(double latitude)
        {
            return Math.Max(Math.Cos(latitude * Math.PI / 180.0), 1e-6);
        }
    }
}
