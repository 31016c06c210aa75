/*
 * Cloud-side agent service that inherits generic CRUD for Agent from ICloudDataService. It adds
 * per-agent admin-user listing, adding and removing, and app-license assignment. It also handles
 * license bundles, which are listed, added and updated with a quantity and a comment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IAgentCloudDataService : ICloudDataService<Agent>
    {
        Task<IList<AgentAdminUser>> GetAdminUsers(string agentId);

        Task<DeleteResponse> DeleteAdminUser(string agentId, string userId);

        Task<AgentAdminUser> AddAdminUser(string agentId, string userId);

        Task<bool> AddAppLicense(string agentId, string appLicenseId);

        Task<IList<AgentLicenseBundle>> GetLicenseBundles(string agentId);

        Task<AgentLicenseBundle> AddLicenseBundle(string agentId, int quantity, string comment);

        Task<AgentLicenseBundle> UpdateLicenseBundle(string agentId, string id, int quantity, string comment);
    }
}
