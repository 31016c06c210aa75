/*
 * Holds a latitude/longitude pair and parses it from comma-separated text. A parse failure is
 * reported to App Center instead of being thrown.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Globalization;

namespace BelbeLor.Core
{
    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static GeoLocation Parse(string location)
        {
            GeoLocation model = new GeoLocation();
            try
            {
                // Empty entries are dropped, so ",12.5,,-3.25" still yields parts "12.5" and
                // "-3.25".
                var parts = location.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // The invariant culture requires a dot decimal separator on every device. For
                // example, "12.5,-3.25" gives 12.5 and -3.25.
                model.Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture);
                model.Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // A missing comma or bad number ends up here. The model keeps whatever was already
                // set, for example latitude 12.5 with longitude 0.
                Crashes.TrackError(ex);
            }

            return model;
        }
    }
}
