// Stand-in for the Xamarin.Forms.Maps package (map renderer stand-in): a distance, only the members this app calls.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000.0;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }
}
