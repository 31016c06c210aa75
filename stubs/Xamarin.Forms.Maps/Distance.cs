// Stands in for the map distance of Xamarin.Forms.Maps, which is not served: a length in meters.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        private const double MetersPerMile = 1609.344;

        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }
}
