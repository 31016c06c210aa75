/*
 * Base for the platform sign-in services. Initialize copies the configuration and collaborators,
 * and subclasses do the actual sign-in, refresh and sign-out against the identity provider. Tokens
 * live in the AuthTokens field and are persisted in SecureStorage, together with the audience they
 * were issued for. Results reach the UI as "login-success" or "login-failed" MessagingCenter
 * messages. A successful login is confirmed only after a biometric check.
 */
using IdentityModel.OidcClient;
using Microsoft.AppCenter.Crashes;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Resources;

namespace BelbeLor.Core.Services
{
    public abstract class AuthenticationServiceBase : IAuthenticationService
    {
        /// <summary>
        /// These are SecureStorage keys. CheckBearerAudienceChange compares the stored audience
        /// with the configured one.
        /// </summary>
        private const string BearerTokenKey = "bearer_token";
        private const string RefreshTokenKey = "refresh_token";
        private const string BearerTokenAudienceKey = "bearer_token_audience";

        private string auth0Domain;
        private string auth0ClientId;
        private string identityUrl;
        /// <summary>
        /// This anonymous object carries the configured audience and a token response type for
        /// subclasses to pass to their login call.
        /// </summary>
        protected object LoginOptions;
        private const string Auth0Scope = "openid offline_access";
        private IEnumerable<ILogoutHandler> logoutHandlers;

        private IBiometricService biometricService;

        /// <summary>
        /// This is the in-memory copy of the tokens. GetBearerToken and IsAuthenticated read it,
        /// and refresh, CheckLogin and Logout replace it as a whole.
        /// </summary>
        protected AuthTokens AuthTokens = new AuthTokens();
        private IEnvironmentService environmentService;

        /// <summary>
        /// Must run before any other member, because Login, Logout, refresh and token saving all
        /// read the fields set here.
        /// </summary>
        public void Initialize(IEnvironmentService environmentService, IEnumerable<ILogoutHandler> logoutHandlers, IBiometricService biometricService)
        {
            this.auth0Domain = environmentService.Config.Auth0Domain;
            this.auth0ClientId = environmentService.Config.Auth0ClientId;
            this.identityUrl = environmentService.Config.IdentityUrl;
            this.LoginOptions = new
            {
                audience = environmentService.Config.BearTokenAudience,
                response_type = "token"
            };
            this.logoutHandlers = logoutHandlers;
            this.biometricService = biometricService;
            this.environmentService = environmentService;
        }

        protected async Task Login()
        {
            await Login(auth0Domain, auth0ClientId, Auth0Scope, identityUrl);
        }

        protected abstract Task Login(string domain, string clientId, string scope, string identityUrl);
        protected abstract Task Logout(string domain, string clientId, string scope);
        protected abstract Task RefreshTokenAsync(string domain, string clientId, string scope);

        protected async Task RefreshTokenAsync()
        {
            // Reloads the tokens from storage before the subclass refresh runs, so it works with
            // the persisted refresh token.
            AuthTokens = await GetAuthTokens();
            await RefreshTokenAsync(auth0Domain, auth0ClientId, Auth0Scope);
        }

        protected async Task ProcessLoginResult(LoginResult loginResult)
        {
            // A provider error is reported as "login-failed" with the error text. No tokens are
            // saved in that case.
            if (loginResult.IsError)
            {
                MessagingCenter.Send<IAuthenticationService, string>(this, "login-failed", loginResult.Error);
            }
            else
            {
                // The tokens are persisted before the biometric prompt, so they are stored even if
                // the prompt then fails.
                await SaveTokens(loginResult.AccessToken, loginResult.RefreshToken);
                await BiometricAuthenticate();
            }
        }

        protected async Task ProcessLoginResult(WebAuthenticatorResult loginResult)
        {
            await SaveTokens(loginResult.AccessToken, loginResult.RefreshToken);
            await BiometricAuthenticate();
        }

        private async Task BiometricAuthenticate()
        {
            // The prompt runs on the UI thread, and the returned task waits for the inner async
            // callback to finish.
            await Device.InvokeOnMainThreadAsync(async () =>
             {
                 var fingerprintAuthenticationResult = await biometricService.Authenticate();

                 // A null result counts as success, so no biometric check means the login goes
                 // straight through.
                 if (fingerprintAuthenticationResult == null || fingerprintAuthenticationResult.Authenticated)
                 {
                     MessagingCenter.Send<IAuthenticationService>(this, "login-success");
                 }
                 else
                 {
                     MessagingCenter.Send<IAuthenticationService, string>(this, "login-failed", fingerprintAuthenticationResult.ErrorMessage);
                 }
             });
        }

        protected async Task SaveTokens(string bearer, string refresh)
        {
            // The in-memory tokens are updated first and then written to SecureStorage.
            AuthTokens.RefreshToken = refresh;
            AuthTokens.BearerToken = bearer;
            await SaveAuthTokens(AuthTokens);
        }

        /// <summary>
        /// Logs out when stored tokens exist but were issued for a different audience than the
        /// current configuration, for example after the environment changes. Nothing happens when
        /// no audience was ever stored.
        /// </summary>
        public async Task CheckBearerAudienceChange()
        {
            var tokens = await GetAuthTokens();
            var audience = await SecureStorage.GetAsync(BearerTokenAudienceKey);

            if (tokens.HaveValues && audience != null)
            {
                if (!audience.Equals(environmentService.Config.BearTokenAudience))
                {
                    await Logout();
                }
            }
        }

        public async Task<string> GetBearerToken()
        {
            if (string.IsNullOrEmpty(AuthTokens.BearerToken))
            {
                return null;
            }

            // This only reads the expiry claim without validating the token, and it throws on a
            // string that is not a JWT.
            var jwtToken = new JwtSecurityToken(AuthTokens.BearerToken);
            var timeLeft = jwtToken.ValidTo.Subtract(DateTime.UtcNow);

            // Negative time left, meaning an already expired token, also triggers a refresh. For
            // example, expiry at 10:03 with the time now 10:00 leaves 3 minutes and triggers a
            // refresh.
            if (timeLeft.TotalMinutes < 5)
            {
                await RefreshTokenAsync();
            }

            // Returns whatever AuthTokens holds after any refresh.
            return AuthTokens.BearerToken;
        }

        /// <summary>
        /// The provider sign-out is attempted only when tokens are stored. Every step's exception
        /// is tracked and swallowed, so callers never see a logout failure.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                var tokens = await GetAuthTokens();

                if (tokens.HaveValues)
                {
                    try
                    {
                        await Logout(auth0Domain, auth0ClientId, Auth0Scope);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }

                // Clearing the in-memory tokens makes IsAuthenticated false before the handlers
                // run, whether or not the provider sign-out succeeded.
                this.AuthTokens = new AuthTokens();

                // Each handler gets its own try block, so one failing handler does not stop the
                // rest.
                foreach (var logoutHandler in logoutHandlers)
                {
                    try
                    {
                        await logoutHandler.Logout();
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Stored tokens are adopted first, and GetBearerToken may refresh them. A non-null bearer
        /// then only needs the biometric check. Otherwise an interactive login starts.
        /// </summary>
        public async Task CheckLogin()
        {
            var tokens = await GetAuthTokens();

            if (tokens.HaveValues)
            {
                AuthTokens = tokens;
                var bearer = await GetBearerToken();

                if (bearer != null)
                {
                    await BiometricAuthenticate();
                    // The return skips the interactive login whenever a stored session is usable.
                    return;
                }
            }

            try
            {
                await Login();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                MessagingCenter.Send<IAuthenticationService, string>(this, "login-failed", CoreResources.AuthenticationError);
                // Besides the "login-failed" message, the failure is rethrown as an
                // ApplicationException carrying the localized error text.
                throw new ApplicationException(CoreResources.AuthenticationError);
            }
        }

        public bool IsAuthenticated
        {
            get => AuthTokens.HaveValues;
        }

        private async Task SaveAuthTokens(AuthTokens tokens)
        {
            // Empty or null values are skipped, so a previously stored token of the same kind
            // stays in SecureStorage.
            if (!string.IsNullOrEmpty(tokens?.BearerToken))
            {
                try
                {
                    await SecureStorage.SetAsync(BearerTokenKey, tokens.BearerToken);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    // A failed bearer write is logged to the console and rethrown, so the refresh
                    // token and audience writes below it do not happen.
                    throw;
                }
            }

            if (!string.IsNullOrEmpty(tokens?.RefreshToken))
            {
                await SecureStorage.SetAsync(RefreshTokenKey, tokens.RefreshToken);
            }

            // The audience is written on every save, and this is what CheckBearerAudienceChange
            // later compares against.
            await SecureStorage.SetAsync(BearerTokenAudienceKey, environmentService.Config.BearTokenAudience);
        }

        private async Task<AuthTokens> GetAuthTokens()
        {
            // This reads storage fresh on every call. A missing key gives null, which makes
            // HaveValues false.
            return new AuthTokens
            {
                BearerToken = await SecureStorage.GetAsync(BearerTokenKey),
                RefreshToken = await SecureStorage.GetAsync(RefreshTokenKey)
            };
        }
    }
}
