/*
 * Login builds the authorize URL from fixed OAuth fields and the LoginOptions properties. It opens
 * that URL in the browser and hands the result to ProcessLoginResult. Logout and refresh post
 * forms to the token endpoints. Refresh stores the new pair through SaveTokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;
using MelriZo.Droid.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof (AuthenticationService))]
namespace MelriZo.Droid.Services {
    /// <summary>
    /// Signs in through the identity service in the system browser (WebAuthenticator) and keeps
    /// the tokens fresh with its token endpoint. LoginOptions are sent as extra parameters of the
    /// authorize request.
    /// </summary>
    internal class AuthenticationService : AuthenticationServiceBase {
        private const string CallbackUrl = "melrizo://callback";
        /// <summary>
        /// One static client is shared by every request this class sends.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        protected override async Task Login(string domain, string clientId, string scope, string identityUrl) {
            var parameters = new Dictionary<string, string> {
                { "client_id", clientId },
                { "scope", scope },
                { "redirect_uri", CallbackUrl }
            };
            // Each public property of LoginOptions becomes a query parameter under its own name. A
            // property named like a fixed field, such as scope, overwrites that field.
            foreach (var option in LoginOptions.GetType().GetProperties()) {
                parameters[option.Name] = option.GetValue(LoginOptions)?.ToString();
            }

            // A null value is sent as an empty string. Keys are not escaped. The redirect becomes
            // redirect_uri=melrizo%3A%2F%2Fcallback.
            var query = string.Join("&", parameters.Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            var result = await WebAuthenticator.AuthenticateAsync(new Uri($"{domain}/authorize?{query}"), new Uri(CallbackUrl));
            await ProcessLoginResult(result);
        }

        protected override async Task Logout(string domain, string clientId, string scope) {
            // The token to revoke comes from secure storage under "refresh_token", not from
            // AuthTokens.
            var refreshToken = await SecureStorage.GetAsync("refresh_token");
            await Client.PostAsync($"{domain}/oauth/revoke", new FormUrlEncodedContent(new Dictionary<string, string> {
                { "client_id", clientId },
                { "token", refreshToken }
            }));
        }

        protected override async Task RefreshTokenAsync(string domain, string clientId, string scope) {
            var response = await Client.PostAsync($"{domain}/oauth/token", new FormUrlEncodedContent(new Dictionary<string, string> {
                { "grant_type", "refresh_token" },
                { "client_id", clientId },
                { "refresh_token", AuthTokens.RefreshToken }
            }));
            // A rejected refresh, for example 401, throws with just the numeric status. No tokens
            // are saved in that case.
            if (!response.IsSuccessStatusCode) {
                throw new ApplicationException($"Refreshing the sign-in failed: {(int)response.StatusCode}");
            }

            var tokens = JObject.Parse(await response.Content.ReadAsStringAsync());
            // Both tokens from the response replace the stored ones.
            await SaveTokens((string)tokens["access_token"], (string)tokens["refresh_token"]);
        }
    }
}
