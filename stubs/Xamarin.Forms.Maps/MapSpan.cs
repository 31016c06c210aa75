// Stands in for the map region of Xamarin.Forms.Maps, which is not served: a centre and the degrees of latitude and longitude it spans.
using System;

namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        private const double EarthRadiusMeters = 6371000;

        private MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / EarthRadiusMeters * 180 / Math.PI;
            var longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }
}
