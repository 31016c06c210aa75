/*
 * Computes the great-circle distance between two coordinates with the spherical law of cosines.
 * The result is in miles unless the unit asks for kilometres or nautical miles.
 */
using System;

namespace BelbeLor.Core
{
    public static class MapHelper
    {
        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            // This is the cosine of the central angle between the two points. All inputs are in
            // degrees.
            double dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
            // Rounding can push the cosine slightly above 1 for identical points, which would make
            // Acos return NaN. The cap makes that case give 0.
            dist = Math.Acos(Math.Min(dist, 1));
            dist = Rad2Deg(dist);
            // Each degree is 60 arcminutes and each arcminute is about 1.1515 statute miles. For
            // example, (0,0) to (0,1) gives 1 degree and about 69.09 miles.
            dist = dist * 60 * 1.1515; //This is in miles. switch below for different type

            // 'K' converts to kilometres (69.09 miles is about 111.19 km) and 'N' converts to
            // nautical miles. Any other character leaves the value in miles.
            if (unit == 'K')
            {
                dist *= 1.609344;
            }
            else if (unit == 'N')
            {
                dist *= 0.8684;
            }

            return dist;
        }

        private static double Deg2Rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double Rad2Deg(double rad)
        {
            return rad / Math.PI * 180;
        }
    }
}
