/*
 * Searches for agents and sponsors by name, near either a latitude and longitude pair or a
 * free-text address. Agent searches return AgentSearchResult items and sponsor searches return
 * PlacesSearchResults items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IPlacesDataService
    {
        Task<IList<AgentSearchResult>> FindAgents(string name, double latitude, double longitude);

        Task<IList<AgentSearchResult>> FindAgents(string name, string address);

        Task<IList<PlacesSearchResults>> FindSponsors(string name, double latitude, double longitude);

        Task<IList<PlacesSearchResults>> FindSponsors(string name, string address);
    }
}
