/*
 * Fetches help content from the REST resource named help: the list of titles, and one detail by
 * id. Responses are JSON strings that Newtonsoft deserializes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class HelpDataService : IHelpDataService
    {
        private readonly RestApiService restApiService;

        public HelpDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
        {
            restApiService = new RestApiService("help", environmentService, authenticationService, appSettings);
        }

        public async Task<IList<HelpTitle>> GetHelpTitles()
        {
            var helpTitleJson = await restApiService.Get();
            return JsonConvert.DeserializeObject<IList<HelpTitle>>(helpTitleJson);
        }

        public async Task<HelpDetail> Get(string id)
        {
            // A null id is sent as an empty string. When the service returns null, this method
            // returns null too.
            id = id ?? "";
            var helpDetailJson = await restApiService.Get(id);
            if (helpDetailJson != null)
            {
                return JsonConvert.DeserializeObject<HelpDetail>(helpDetailJson);
            }

            return null;
        }
    }
}
