// Stand-in for the Xamarin.Forms.Maps package (map renderer stand-in): a point in degrees, only the members this app calls.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
