/*
 * Extends the generic cloud data service for sponsors with calls for a sponsor's admin users, app
 * licence assignment and licence bundles. Every path begins with the sponsor id under the sponsors
 * resource. Each method builds its path, sends the request through the base class's RestApiService
 * and deserializes the JSON response. On a null response, GetAdminUsers, AddAdminUser and
 * GetLicenseBundles return null, DeleteAdminUser returns a zero count and AddAppLicense returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using Newtonsoft.Json;

namespace BelbeLor.Core.Data.Services
{
    public class SponsorCloudDataService : CloudDataService<Sponsor>, ISponsorCloudDataService
    {
        public SponsorCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
            : base("sponsors", environmentService, authenticationService, appSettings, false)
        {
        }

        public async Task<IList<SponsorAdminUser>> GetAdminUsers(string sponsorId)
        {
            IList<SponsorAdminUser> items = null;

            var json = await RestApiService.Get($"{sponsorId}/admins");
            if (json != null)
            {
                items = JsonConvert.DeserializeObject<IList<SponsorAdminUser>>(json);
            }

            return items;
        }

        /// <summary>
        /// Starts from Count 0 so that a null response reads as nothing deleted; otherwise the
        /// server's own DeleteResponse is returned.
        /// </summary>
        public async Task<DeleteResponse> DeleteAdminUser(string sponsorId, string userId)
        {
            var result = new DeleteResponse() { Count = 0 };
            var json = await RestApiService.Delete($"{sponsorId}/admins/{userId}");
            if (json != null)
            {
                result = JsonConvert.DeserializeObject<DeleteResponse>(json);
            }

            return result;
        }

        public async Task<SponsorAdminUser> AddAdminUser(string sponsorId, string userId)
        {
            SponsorAdminUser user = null;
            // The user id is sent in the body as an object with a single UserId property, not in
            // the path.
            var values = JsonConvert.SerializeObject(new { UserId = userId });
            var json = await RestApiService.Post(values, $"{sponsorId}/admins");
            if (json != null)
            {
                user = JsonConvert.DeserializeObject<SponsorAdminUser>(json);
            }

            return user;
        }

        /// <summary>
        /// Posts an empty body. Success means the returned assignment's Id contains the licence id
        /// as a substring. For example, an Id of "s1-lic9" with appLicenseId "lic9" gives true,
        /// while a null response, null item or null Id gives false.
        /// </summary>
        public async Task<bool> AddAppLicense(string sponsorId, string appLicenseId)
        {
            var json = await RestApiService.Post("", $"{sponsorId}/applicense/{appLicenseId}");
            var item = json == null ? null : JsonConvert.DeserializeObject<AssignedSponsorAppLicense>(json);

            var result = item?.Id?.Contains(appLicenseId);
            return result ?? false;
        }

        #region License Bundles

        public async Task<IList<SponsorLicenseBundle>> GetLicenseBundles(string sponsorId)
        {
            IList<SponsorLicenseBundle> items = null;

            var json = await RestApiService.Get($"{sponsorId}/licenses");
            if (json != null)
            {
                items = JsonConvert.DeserializeObject<IList<SponsorLicenseBundle>>(json);
            }

            return items;
        }

        public async Task<SponsorLicenseBundle> AddLicenseBundle(string sponsorId, int quantity, string comment)
        {
            var values = JsonConvert.SerializeObject(new { Quantity = quantity, Comment = comment });
            var json = await RestApiService.Post(values, $"{sponsorId}/licenses");

            return JsonConvert.DeserializeObject<SponsorLicenseBundle>(json);
        }

        /// <summary>
        /// Adding posts to the licenses path and updating puts to the same path; the update carries
        /// the bundle Id in the body, not in the path.
        /// </summary>
        public async Task<SponsorLicenseBundle> UpdateLicenseBundle(string sponsorId, string id, int quantity, string comment)
        {
            var values = JsonConvert.SerializeObject(new { Quantity = quantity, Comment = comment, Id = id });
            var json = await RestApiService.Put(values, $"{sponsorId}/licenses");

            return JsonConvert.DeserializeObject<SponsorLicenseBundle>(json);
        }

        #endregion
    }
}
