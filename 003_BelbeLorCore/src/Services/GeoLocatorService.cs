/*
 * Returns the device position, using the cached last known location and requesting a fresh
 * medium-accuracy fix only when none is cached; any failure is reported and yields null.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class GeoLocatorService : IGeoLocatorService
    {
        public async Task<Location> GetCurrentPosition()
        {
            Location location = null;

            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();

                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }

            return location;
        }
    }
}
