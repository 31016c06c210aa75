/*
 * Binds the shared CloudDataService base to Content models under the name "contents", passing
 * environment, authentication and settings straight through with a fixed true argument.
 */
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{
    public class ContentsCloudDataService : CloudDataService<Content>
    {
        public ContentsCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
            : base("contents", environmentService, authenticationService, appSettings, true)
        {
        }
    }
}
