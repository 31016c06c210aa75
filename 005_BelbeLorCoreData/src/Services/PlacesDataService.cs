/*
 * Searches the places REST resource for agents and sponsors, each by name together with either a
 * coordinate or an address. The public overloads only build a dictionary of query parameters. They
 * hand it to a private helper for each result type, which sends a GET and deserializes the JSON.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class PlacesDataService : IPlacesDataService
    {
        private readonly RestApiService restApiService;

        public PlacesDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
        {
            restApiService = new RestApiService("places", environmentService, authenticationService, appSettings);
        }

        public async Task<IList<AgentSearchResult>> FindAgents(string name, double latitude, double longitude)
        {
            // Coordinates are formatted with the invariant culture, so the decimal separator is
            // always a dot. For example, 51.5 becomes "51.5" even on a device whose culture writes
            // "51,5".
            var searchParams = new Dictionary<string, string>
            {
                {"name", name },
                {"latitude", latitude.ToString(CultureInfo.InvariantCulture)},
                {"longitude", longitude.ToString(CultureInfo.InvariantCulture)}
            };

            return await FindAgents(searchParams);
        }

        public async Task<IList<AgentSearchResult>> FindAgents(string name, string address)
        {
            var searchParams = new Dictionary<string, string>
            {
                {"name", name },
                {"address", address}
            };

            return await FindAgents(searchParams);
        }

        /// <summary>
        /// Returns an empty list rather than null when the service returns null, so callers can
        /// iterate the result directly.
        /// </summary>
        private async Task<IList<AgentSearchResult>> FindAgents(Dictionary<string,string> searchParams)
        {
            IList<AgentSearchResult> results = new List<AgentSearchResult>();
            var agentListJson = await restApiService.Get("agents", searchParams);
            if (agentListJson != null)
            {
                results = JsonConvert.DeserializeObject<IList<AgentSearchResult>>(agentListJson);
            }

            return results;
        }


        /// <summary>
        /// Takes the same parameters as the agent search by coordinates, but the results come back
        /// as PlacesSearchResults.
        /// </summary>
        public async Task<IList<PlacesSearchResults>> FindSponsors(string name, double latitude, double longitude)
        {
            var searchParams = new Dictionary<string, string>
            {
                {"name", name },
                {"latitude", latitude.ToString(CultureInfo.InvariantCulture)},
                {"longitude", longitude.ToString(CultureInfo.InvariantCulture)}
            };

            return await FindSponsors(searchParams);
        }

        public async Task<IList<PlacesSearchResults>> FindSponsors(string name, string address)
        {
            var searchParams = new Dictionary<string, string>
            {
                {"name", name },
                {"address", address}
            };

            return await FindSponsors(searchParams);
        }

        /// <summary>
        /// Agents are read from the agents sub-path and sponsors from the resource root (an empty
        /// path). Both return an empty list on a null response.
        /// </summary>
        private async Task<IList<PlacesSearchResults>> FindSponsors(Dictionary<string, string> searchParams)
        {
            var results = new List<PlacesSearchResults>();
            var sponsorListJson = await restApiService.Get("", searchParams);
            if (sponsorListJson != null)
            {
                results = JsonConvert.DeserializeObject<List<PlacesSearchResults>>(sponsorListJson);
            }

            return results;
        }


    }
}
