/*
 * Wraps the "encryption" REST resource. Each remote method sends one request to a sub-path through
 * a single RestApiService, and Newtonsoft.Json maps the reply to a DTO or the DTO to the request
 * body. A null reply from the service is the only failure signal read here: downloads then return
 * null and uploads return false. CheckIfEncryptionKeysOnDevice makes no request and reads only
 * local settings, so callers can test for stored keys before downloading them.
 */
using System;
using System.Threading.Tasks;
using MelriZo.Models.Dtos;
using MelriZo.Services.Interfaces;
using Newtonsoft.Json;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace MelriZo.Services
{
    public class UserEncryptionKeysDataService : IUserEncryptionKeysDataService
    {
        private readonly IAppSettings appSettings;
        private readonly RestApiService restApiService;

        public UserEncryptionKeysDataService(
            IEnvironmentService environmentService,
            IAuthenticationService authenticationService,
            IAppSettings appSettings)
        {
            this.appSettings = appSettings;
            // Every request goes through this one instance built on the "encryption" base, so the
            // sub-paths passed below ("keys", "recovery", "set", "fixrsa", "reset", "prekey") are
            // relative to it.
            this.restApiService = new RestApiService(
                "encryption",
                environmentService,
                authenticationService,
                appSettings);
        }

        public async Task<UserEncryptionData> DownloadEncryptionKeys()
        {
            var dataResponse = await this.restApiService.Get("keys");
            if (dataResponse != null)
            {
                return JsonConvert.DeserializeObject<UserEncryptionData>(dataResponse);
            }

            await Task.CompletedTask;
            return null;
        }

        public async Task<UserEncryptionRecoveryData> DownloadRecoveryKeyData() 
        {
            var dataResponse = await this.restApiService.Get("recovery");
            if (dataResponse != null)
            {
                return JsonConvert.DeserializeObject<UserEncryptionRecoveryData>(dataResponse);
            }

            await Task.CompletedTask;
            return null;
        }

        public async Task<bool> CheckIfEncryptionKeysOnDevice()
        {
            var key = await this.appSettings.GetEncryptionKey();
            var verifier = await this.appSettings.GetSecurityPassCodeVerification();

            // Both values must be non-empty; a device holding a key but no passcode verifier, or
            // the reverse, counts as having no keys.
            return !string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(verifier);
        }

        public async Task<bool> StoreEncryptionKeys(UserEncryptionDataSave data)
        {
            // Only whether a reply came back is checked and its body is discarded, so any non-null
            // response counts as stored.
            var dataResponse = await this.restApiService.Put(JsonConvert.SerializeObject(data), "set");
            if (dataResponse != null)
            {
                return true;
            }

            return false;
        }

        public async Task<bool> FixRsaPrivateKey(UserEncryptionFixRsaPrivateKey data) 
        {
            var response = await this.restApiService.Put(JsonConvert.SerializeObject(data), "fixrsa");

            return response != null;
        }

        public async Task<bool> ResetPasscode(UserEncryptionReset data)
        {
            var response = await this.restApiService.Put(JsonConvert.SerializeObject(data), "reset");

            return response != null;
        }

        public async Task<bool> RecoveredKey(string symmetricKey, string rsaPrivateKey, string recoveryToken)
        {
            await Task.CompletedTask;
            return true;
        }

        public async Task<UserKey> LoadPreUserEncryptionKey()
        {
            // A reply is deserialized as is, so a returned UserKey may still lack Key or IV, which
            // is why InitializeSymmetric checks both before using it.
            var dataResponse = await this.restApiService.Get("prekey");
            if (dataResponse != null)
            {
                return JsonConvert.DeserializeObject<UserKey>(dataResponse);
            }

            return null;
        }
    }
}
