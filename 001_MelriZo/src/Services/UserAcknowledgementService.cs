/*
 * Sends which disclaimer, privacy and terms versions the user accepted, as JSON in a PUT to
 * current/acknowledge through a REST client built for users.
 */
using System.Threading.Tasks;
using MelriZo.Models;
using MelriZo.Services.Interfaces;
using Newtonsoft.Json;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace MelriZo.Services
{
    public class UserAcknowledgementService : IUserAcknowledgementService
    {
        private readonly RestApiService restApiService;

        public UserAcknowledgementService(
            IEnvironmentService environmentService,
            IAuthenticationService authenticationService,
            ICoreAppSettings appSettings)
        {
            restApiService = new RestApiService("users", environmentService, authenticationService, appSettings);
        }

        public async Task Acknowledge(int disclaimerVersion, int privacyVersion, int termsVersion)
        {
            // The constructor takes privacy first, then disclaimer, then terms, which differs from
            // this method's parameter order.
            ClientAcknowledgement ack = new ClientAcknowledgement(privacyVersion, disclaimerVersion, termsVersion);
            await restApiService.Put(JsonConvert.SerializeObject(ack), "current/acknowledge");
        }
    }
}
