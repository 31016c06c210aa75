/*
 * Extends the generic agent cloud service with calls under an agent's id for its admin users, app
 * licences and licence bundles. Each method builds a relative path from the agent id and sends it
 * through the inherited RestApiService. It serializes any body with Newtonsoft.Json and
 * deserializes the JSON that comes back. Most methods turn a null response into a null result or
 * an empty delete result instead of throwing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{
    public class AgentCloudDataService: CloudDataService<Agent>, IAgentCloudDataService, ICloudDataService<Agent>
    {
        /// <summary>
        /// Uses the "agents" route with caching left at the base default of off.
        /// </summary>
        public AgentCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService,
            ICoreAppSettings appSettings) :
            base("agents", environmentService, authenticationService, appSettings)
        {
        }
        
        /// <summary>
        /// Returns null, not an empty list, when the service gives no response.
        /// </summary>
        public async Task<IList<AgentAdminUser>> GetAdminUsers(string agentId)
        {
            IList<AgentAdminUser> items = null;
            var responseJson = await RestApiService.Get(agentId + "/admins", null);
            if (responseJson != null)
            {
                items = JsonConvert.DeserializeObject<IList<AgentAdminUser>>(responseJson);
            }
            return items;
        }
        
        public async Task<DeleteResponse> DeleteAdminUser(string agentId, string userId)
        {
            // Starts with Count 0, so a null response reports that nothing was deleted.
            var result = new DeleteResponse { Count = 0 };
            var responseJson = await RestApiService.Delete(agentId + "/admins/" + userId);
            if (responseJson != null)
            {
                result = JsonConvert.DeserializeObject<DeleteResponse>(responseJson);
            }
            return result;
        }

        public async Task<AgentAdminUser> AddAdminUser(string agentId, string userId)
        {
            AgentAdminUser user = null;
            // The user id is sent in a JSON body such as {"UserId":"u1"}, not in the path.
            var requestJsonBody = JsonConvert.SerializeObject(new {UserId = userId});
            var responseJson = await RestApiService.Post(requestJsonBody, agentId + "/admins");
            if (responseJson != null)
            {
                user = JsonConvert.DeserializeObject<AgentAdminUser>(responseJson);
            }
            return user;
        }

        /// <summary>
        /// True only when the returned Id contains the requested licence id; no response gives
        /// false.
        /// </summary>
        public async Task<bool> AddAppLicense(string agentId, string appLicenseId)
        {
            // Posts an empty body; the licence id is carried in the path, for example
            // "a1/applicense/L7".
            var responseJson = await RestApiService.Post("", agentId + "/applicense/" + appLicenseId);
            var model = responseJson == null ? null : JsonConvert.DeserializeObject<AssignedAgentAppLicense>(responseJson);
            return model?.Id?.Contains(appLicenseId) == true; 
        }

        public async Task<IList<AgentLicenseBundle>> GetLicenseBundles(string agentId)
        {
            IList<AgentLicenseBundle> items = null;
            var responseJson = await RestApiService.Get(agentId + "/licenses", null);
            if (responseJson != null)
            {
                items = JsonConvert.DeserializeObject<IList<AgentLicenseBundle>>(responseJson);
            }
            return items;
        }

        public async Task<AgentLicenseBundle> AddLicenseBundle(string agentId, int quantity, string comment)
        {
            // The quantity and comment go in the body; the path names only the agent.
            var requestJsonBody = JsonConvert.SerializeObject(new { Quantity = quantity, Comment = comment });
            var responseJson = await RestApiService.Post(requestJsonBody, agentId + "/licenses");
            return JsonConvert.DeserializeObject<AgentLicenseBundle>(responseJson);
        }

        public async Task<AgentLicenseBundle> UpdateLicenseBundle(string agentId, string id, int quantity,
            string comment)
        {
            // Uses the same path as AddLicenseBundle; PUT rather than POST, together with the Id
            // in the body, selects the bundle to update.
            var requestJsonBody = JsonConvert.SerializeObject(new { Quantity = quantity, Comment = comment, Id = id });
            var responseJson = await RestApiService.Put(requestJsonBody, agentId + "/licenses");
            return JsonConvert.DeserializeObject<AgentLicenseBundle>(responseJson);
        }
    }
}
