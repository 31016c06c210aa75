/*
 * Reads and writes the signed-in user's profile through a RestApiService on the "users" base,
 * using the path "{user id}/profile" with the id taken from CurrentUser at call time. Profiles
 * travel as JSON through Newtonsoft.Json, and a null reply is the failure signal: GetProfile
 * returns null and UpdateProfile returns false.
 */
using MelriZo.Models.Dtos;
using MelriZo.Services.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace MelriZo.Services
{
    /// <summary>
    /// Service for working with profile data.
    /// </summary>
    public class UserProfileDataService : IUserProfileDataService
    {
        private readonly IUserDataService userDataService;
        private readonly RestApiService restApiService;

        /// <summary>
        /// Creates a new instance of the <see cref="UserProfileDataService"/>.
        /// </summary>
        public UserProfileDataService(
            IEnvironmentService environmentService,
            IAuthenticationService authenticationService,
            IUserDataService userDataService,
            IAppSettings appSettings)
        {
            this.userDataService = userDataService;
            this.restApiService = new RestApiService(
                "users",
                environmentService,
                authenticationService,
                appSettings);
        }

        /// <summary>
        /// Gets the current user's profile.
        /// </summary>
        public async Task<UserProfile> GetProfile()
        {
            // CurrentUser must be set before this call; because the id is read on every call, a
            // change of user takes effect without a new instance.
            var dataResponse = await this.restApiService.Get($"{this.userDataService.CurrentUser.Id}/profile");
            if (dataResponse != null)
            {
                return JsonConvert.DeserializeObject<UserProfile>(dataResponse);
            }

            await Task.CompletedTask;
            return null;
        }

        public async Task<bool> UpdateProfile(UserProfile profile)
        {
            var dataResponse = await this.restApiService.Put(JsonConvert.SerializeObject(profile), $"{this.userDataService.CurrentUser.Id}/profile");

            // The reply body is ignored, so any non-null response counts as a successful update.
            if (dataResponse != null)
            {
                return true;
            }

            return false;
        }
    }
}
