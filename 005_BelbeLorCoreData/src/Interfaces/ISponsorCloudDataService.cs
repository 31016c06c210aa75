/*
 * Cloud-side sponsor service with the same shape as IAgentCloudDataService. It combines generic
 * CRUD for Sponsor from ICloudDataService with per-sponsor admin users and app-license assignment.
 * It also handles license bundles, which are listed, added and updated with a quantity and a
 * comment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ISponsorCloudDataService : ICloudDataService<Sponsor>
    {
        Task<IList<SponsorAdminUser>> GetAdminUsers(string sponsorId);

        Task<DeleteResponse> DeleteAdminUser(string sponsorId, string userId);

        Task<SponsorAdminUser> AddAdminUser(string sponsorId, string userId);

        Task<bool> AddAppLicense(string sponsorId, string appLicenseId);

        Task<IList<SponsorLicenseBundle>> GetLicenseBundles(string sponsorId);

        Task<SponsorLicenseBundle> AddLicenseBundle(string sponsorId, int quantity, string comment);

        Task<SponsorLicenseBundle> UpdateLicenseBundle(string sponsorId, string id, int quantity, string comment);
    }
}
