/*
 * Asks the "changes" service for the items changed since the last pulls. The request filters on
 * the general and agent pull timestamps held in app settings. The returned JSON is deserialized as
 * a list of ModelBase. The timestamps are only read here, never advanced.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services {
    public class ChangesCloudService: IChangesCloudService
    {
        readonly ICoreAppSettings appSettings;
        readonly RestApiService restApiService;

        public ChangesCloudService(IEnvironmentService environmentService, IAuthenticationService authenticationService,
            ICoreAppSettings appSettings)
        {
            this.appSettings = appSettings;
            this.restApiService = new RestApiService("changes", environmentService, authenticationService, appSettings);
        }

        public async Task<IList<ModelBase>> GetChanges()
        {
            var filters = new Dictionary<string, string>
            {
                {"lastSyncTimestamp", appSettings.LastPullTimestamp.ToString()},
                {"lastSyncAgentTimestamp", appSettings.LastAgentPullTimestamp.ToString()}
            };

            var changedItemsJson = await restApiService.Get(filters);
            // The response is deserialized as returned, with no null check as in the other
            // services.
            return JsonConvert.DeserializeObject<IList<ModelBase>>(changedItemsJson);
        }
    }
}
