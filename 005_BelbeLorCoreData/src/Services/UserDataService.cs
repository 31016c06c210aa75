/*
 * Holds the signed-in user's full profile in a static field, backed by a single local row with Id
 * 1 and refreshed from the users REST resource. LoadUserProfile uses the cached row at once and
 * schedules a one-shot cloud refresh. It goes straight to the cloud when asked to, or when no
 * cached JSON exists. LoadFromCloud runs under a static async lock, stores the response in the row
 * and sends user-profile-updated. The class also registers the user with an agent or sponsor,
 * searches users by email and clears the profile on Logout.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Nito.AsyncEx;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Interfaces;
using System.Threading;
using System;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class UserDataService : IUserDataService, ILogoutHandler
    {
        private readonly ICoreAppSettings appSettings;
        private readonly IDatabaseUtilitiesService databaseUtilitiesService;
        private const string ShowWelcomeScreenKey = "ShowWelcomeScreen";
        private readonly RestApiService restApiService;
        /// <summary>
        /// Static, so every instance and the timer callback share the same profile.
        /// </summary>
        private static UserFull currentUser;
        /// <summary>
        /// Nito AsyncLock is not reentrant, so LoadFromCloud must not be awaited while this lock is
        /// held, or it waits forever.
        /// </summary>
        private static AsyncLock SharedMutex { get; } = new AsyncLock();
        private Timer loadProfileTimer;

        public UserDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService,
            ICoreAppSettings appSettings, IDatabaseUtilitiesService databaseUtilitiesService)
        {
            this.appSettings = appSettings;
            this.databaseUtilitiesService = databaseUtilitiesService;
            restApiService = new RestApiService("users", environmentService, authenticationService, appSettings);
        }

        /// <summary>
        /// Row Id 1 is the only profile row this class reads or writes. With reloadFromCloud false
        /// and cached JSON present, the cached profile is used at once, with a fall back to the
        /// cloud if it deserializes to null, and a refresh follows 500 ms later. Otherwise the call
        /// waits for the cloud.
        /// </summary>
        public async Task LoadUserProfile(bool reloadFromCloud = false)
        {
            var userProfileEntity = await databaseUtilitiesService.DbContext
                .Table<UserProfileEntity>()
                .FirstOrDefaultAsync(u => u.Id == 1);

            if (!reloadFromCloud && userProfileEntity?.Json != null)
            {
                CurrentUser = JsonConvert.DeserializeObject<UserFull>(userProfileEntity.Json);
                if (CurrentUser == null)
                {
                    await LoadFromCloud();
                }

                // Update from cloud after a delay
                using (await SharedMutex.LockAsync())
                {
                    if (loadProfileTimer == null)
                    {
                        // One-shot refresh 500 ms later (period -1 means it never repeats); the
                        // lock and null check make sure only one refresh is pending at a time.
                        loadProfileTimer = new Timer(async stateInfo =>
                        {
                            // Cleared first so that a later LoadUserProfile can schedule another
                            // refresh. Nothing awaits this callback, so errors are only reported
                            // to App Center Crashes.
                            loadProfileTimer = null;
                            try
                            {
                                await LoadFromCloud();
                            }
                            catch (Exception e)
                            {
                                Crashes.TrackError(e);
                            }
                        }, null, 500, -1);
                    }
                }
            }
            else
            {
                await LoadFromCloud();
            }


            // AgentName and SponsorName become empty text, never null, when there is no user or no
            // registration.
            appSettings.AgentName = CurrentUser?.RegisteredAgent?.Name ?? "";

            // When a cloud save is reported for an id that starts with agent- and matches the
            // user's registered agent, the profile is reloaded, agent-info-updated is sent with
            // that id and AgentName is refreshed.
            MessagingCenter.Subscribe<string>(this, "local-data-from-cloud-saved", async (id) =>
            {
                if (id.StartsWith("agent-"))
                {
                    if (CurrentUser?.RegisteredAgent?.Id == id)
                    {
                        await LoadFromCloud();
                        MessagingCenter.Send(id, "agent-info-updated");
                        appSettings.AgentName = CurrentUser.RegisteredAgent?.Name ?? "";
                    }
                }
            });

            appSettings.SponsorName = CurrentUser?.RegisteredSponsor?.Name ?? "";
        }

        /// <summary>
        /// A null response leaves the profile and the stored row unchanged. Otherwise the raw
        /// response JSON is stored in row 1, inserted the first time and updated afterwards.
        /// </summary>
        private async Task LoadFromCloud()
        {
            using (await SharedMutex.LockAsync())
            {
                var json = await restApiService.Get("current");
                if (json != null)
                {
                    CurrentUser = JsonConvert.DeserializeObject<UserFull>(json);

                    var entity = await databaseUtilitiesService.DbContext
                        .Table<UserProfileEntity>()
                        .FirstOrDefaultAsync(u => u.Id == 1);

                    if (entity == null)
                    {
                        entity = new UserProfileEntity
                        {
                            Id = 1,
                            Json = json
                        };
                        await databaseUtilitiesService.DbContext.InsertAsync(entity);
                    }
                    else
                    {
                        entity.Json = json;
                        await databaseUtilitiesService.DbContext.UpdateAsync(entity);
                    }

                    MessagingCenter.Send(CurrentUser?.Id, "user-profile-updated");
                }
            }
        }

        /// <summary>
        /// Uses the id of the cached CurrentUser, so the profile must be loaded first;
        /// RegisterSponsor takes the user id as an argument instead. Both put the registration to
        /// that user's register path and return null on a null response.
        /// </summary>
        public async Task<UserRegistrationResponse> RegisterAgent(string agentId, string appLicenseId)
        {
            var item = new UserAgentRegistration
            {
                AgentId = agentId,
                AppLicenseId = appLicenseId
            };

            var json = JsonConvert.SerializeObject(item);

            var userRegistrationJson = await restApiService.Put(json, $"/{CurrentUser.Id}/register");
            if (userRegistrationJson != null)
            {
                var userRegistration = JsonConvert.DeserializeObject<UserRegistrationResponse>(userRegistrationJson);
                return userRegistration;
            }

            return null;
        }

        public async Task<UserRegistrationResponse> RegisterSponsor(string userId, string sponsorId, string appLicenseId)
        {
            var item = new UserSponsorRegistration
            {
                SponsorId = sponsorId,
                AppLicenseId = appLicenseId
            };

            var json = JsonConvert.SerializeObject(item);

            var userRegistrationJson = await restApiService.Put(json, $"/{userId}/register");
            if (userRegistrationJson != null)
            {
                var userRegistration = JsonConvert.DeserializeObject<UserRegistrationResponse>(userRegistrationJson);
                return userRegistration;
            }

            return null;
        }

        /// <summary>
        /// The email is sent as a query parameter. A null response yields an empty list, not null.
        /// </summary>
        public async Task<IList<UserSearchResult>> SearchUsers(string email)
        {
            var parameters = new Dictionary<string, string>()
            {
                { "email", email }
            };
            var json = await restApiService.Get(parameters);
            if (json != null)
            {
                return JsonConvert.DeserializeObject<IList<UserSearchResult>>(json);
            }

            return new List<UserSearchResult>();
        }

        public UserFull CurrentUser
        {
            get => currentUser;
            private set => currentUser = value;
        }
        /// <summary>
        /// Clears the shared profile, stops any pending refresh and deletes row 1.
        /// </summary>
        public async Task Logout()
        {
            CurrentUser = null;
            loadProfileTimer?.Dispose();
            try
            {
                await databaseUtilitiesService.DbContext.Table<UserProfileEntity>().DeleteAsync(u => u.Id == 1);
            }
            catch 
            {
                // ignore since table may not exist
            }

            loadProfileTimer = null;

            await Task.CompletedTask;
        }
    }
}
