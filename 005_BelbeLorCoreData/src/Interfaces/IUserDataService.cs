/*
 * Loads the current user's profile, optionally reloading from the cloud, and exposes it as
 * CurrentUser. It also registers users to agents or sponsors with an app license id, and searches
 * users by email.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Users;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IUserDataService
    {
        Task LoadUserProfile(bool reloadFromCloud = false);

        UserFull CurrentUser { get; }

        Task<UserRegistrationResponse> RegisterAgent(string agentId, string appLicenseId);

        Task<UserRegistrationResponse> RegisterSponsor(string userId, string sponsorId, string appLicenseId);

        Task<IList<UserSearchResult>> SearchUsers(string email);
    }
}
