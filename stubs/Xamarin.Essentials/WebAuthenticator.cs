// Stands in for Xamarin.Essentials, which only throws off a phone: the browser signs in as $MELRIZO_USER_EMAIL and hands back where the sign-in page redirects.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The sign-in page is asked once with the user's e-mail as login_hint; the redirect it answers
    /// with is where the browser would return to the app. A redirect that does not reach the
    /// callback, or that carries an error, ends like a browser the user closed.
    /// </summary>
    public static class WebAuthenticator
    {
        private static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            var hint = "login_hint=" + Uri.EscapeDataString(Environment.GetEnvironmentVariable("MELRIZO_USER_EMAIL") ?? string.Empty);
            var signIn = new Uri(url.AbsoluteUri + (string.IsNullOrEmpty(url.Query) ? "?" : "&") + hint);

            using (var response = await Browser.GetAsync(signIn))
            {
                var location = response.Headers.Location;
                if (location == null)
                    throw new TaskCanceledException("The sign-in page did not return to the app.");
                location = location.IsAbsoluteUri ? location : new Uri(signIn, location);
                if (!location.AbsoluteUri.StartsWith(callbackUrl.AbsoluteUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                    throw new TaskCanceledException("The sign-in page did not return to the app.");

                var result = new WebAuthenticatorResult(location);
                if (result.Properties.ContainsKey("error"))
                    throw new TaskCanceledException("Sign-in failed: " + result.Properties["error"]);
                return result;
            }
        }
    }

    /// <summary>
    /// The parameters of the callback address, from its query and its fragment.
    /// </summary>
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(Uri uri)
        {
            foreach (var part in new[] { uri.Query, uri.Fragment })
            {
                foreach (var pair in part.TrimStart('?', '#').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var at = pair.IndexOf('=');
                    var key = Decode(at < 0 ? pair : pair.Substring(0, at));
                    Properties[key] = at < 0 ? string.Empty : Decode(pair.Substring(at + 1));
                }
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Properties.TryGetValue("access_token", out var value) ? value : null;

        public string RefreshToken => Properties.TryGetValue("refresh_token", out var value) ? value : null;

        private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));
    }
}
