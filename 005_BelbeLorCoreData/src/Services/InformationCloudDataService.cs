/*
 * Cloud data service for Information models, bound to the information resource with true as the
 * last base constructor argument. All of its behaviour comes from CloudDataService.
 */
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{

    public class InformationCloudDataService : CloudDataService<Information>
    {
        public InformationCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings) 
            : base("information", environmentService, authenticationService, appSettings, true)
        {
        }
    }
}
