/*
 * Cloud data service for Location models from the Locations namespace, bound to the locations
 * resource with true as the last base constructor argument. All of its behaviour comes from
 * CloudDataService.
 */
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Locations;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{

    public class LocationCloudDataService : CloudDataService<Location>
    {
        public LocationCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings) 
            : base("locations", environmentService, authenticationService, appSettings, true)
        {
        }
    }
}
