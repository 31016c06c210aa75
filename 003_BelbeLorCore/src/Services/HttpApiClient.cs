/*
 * Base class for JSON REST clients that builds request URIs from a base URL, a route and query
 * parameters with a fixed api-version appended. It sends GET, POST, PUT or DELETE, adding a bearer
 * token when an authentication service is present. InvokeRequest retries failed attempts with a
 * growing delay up to the configured count. It returns the body on success, null in the cases
 * where retrying cannot help, and throws once every attempt has failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AppCenter.Crashes;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Resources;

namespace BelbeLor.Core.Services
{
	public abstract class HttpApiClient
    {
        /// <summary>
        /// One HttpClient per instance; when an authentication service is present, its default
        /// Authorization header is set from a fresh token before each attempt.
        /// </summary>
        private readonly HttpClient client;
        private readonly IAuthenticationService authenticationService;
        private readonly ICoreAppSettings appSettings;
        private readonly string baseApiUrl;
        private const string ApiVersion = "api-version=3.0";

        protected HttpApiClient(string baseApiRoute, string apiUrl, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
        {
            // E.g. apiUrl A and baseApiRoute "config" give "A/config"; routes and the query string
            // are appended to this.
            baseApiUrl = $"{apiUrl}/{baseApiRoute}";
            this.authenticationService = authenticationService;
            this.appSettings = appSettings;
            client = new HttpClient();
        }

		/// <summary>
		/// json is used only for POST and PUT. Returns null without retrying when no token is
		/// available, on 404 for GET or DELETE, on 401 or 403, or on cancellation or timeout. Other
		/// failure statuses and exceptions are retried.
		/// </summary>
		protected async Task<string> InvokeRequest(InvokeHttpVerb invokeHttpVerb, string json, string route, IDictionary<string, string> queryStringParameters = null)
        {
            var attempts = 0;
            // The delay grows by one second per failed attempt: 500, 1500, 2500 ms and so on. With
            // MaxRetries 3, the third failure still waits 2500 ms before the exception is thrown.
            var retryDelay = 500;
            // Built before the loop, so a route containing "?" throws ArgumentException before any
            // token fetch or request.
            var uri = BuildUri(route, queryStringParameters);

            // If MaxRetries is zero or less, no request is sent and the exception below is thrown
            // at once.
            while (attempts < appSettings.MaxRetries)
            {
                attempts++;

                if (authenticationService != null)
                {
                    // Fetched on every attempt, so a token refreshed between retries is picked up;
                    // a null token ends the call with null.
                    var token = await authenticationService.GetBearerToken();

                    if (token != null)
                    {
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", token);
                    }
                    else
                    {
                        return null;
                    }
                }

                try
                {
                    HttpResponseMessage response = null;

                    if (invokeHttpVerb == InvokeHttpVerb.Get)
                    {
                        response = await client.GetAsync(uri).ConfigureAwait(false);
                    }
                    else if (invokeHttpVerb == InvokeHttpVerb.Delete)
                    {
                        response = await client.DeleteAsync(uri).ConfigureAwait(false);
                    }
                    else
                    {
                        var content = new StringContent(json, Encoding.UTF8, "application/json");

                        if (invokeHttpVerb == InvokeHttpVerb.Post)
                        {
                            response = await client.PostAsync(uri, content).ConfigureAwait(false);
                        }
                        else
                        {
                            response = await client.PutAsync(uri, content).ConfigureAwait(false);
                        }
                    }

                    if (response != null && response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    // A 404 means absent only for reads and deletes; a 404 on POST or PUT falls
                    // through and is retried.
                    if (invokeHttpVerb == InvokeHttpVerb.Get || invokeHttpVerb == InvokeHttpVerb.Delete)
                    {
                        if (response?.StatusCode == HttpStatusCode.NotFound)
                        {
                            return null;
                        }
                    }

                    if (response?.StatusCode == HttpStatusCode.Forbidden ||
                        response?.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return null;
                    }
                }
                catch (TaskCanceledException)
                {
                    return null;
                }
                catch (Exception exception)
                {
                    Crashes.TrackError(exception);
                }

                //couldn't invoke request, so wait and then retry
                await Task.Delay(retryDelay);
                retryDelay += 1000;
            }

            throw new ApplicationException(CoreResources.HttpApiError);
        }

        /// <summary>
        /// Example: baseApiUrl B, route "items/" and no parameters give "B/items?api-version=3.0".
        /// One trailing slash is dropped, and an empty route adds only the query string.
        /// </summary>
        private string BuildUri(string route, IDictionary<string, string> queryStringParameters)
        {
            if (route.Contains("?"))
            {
                throw new ArgumentException("Route should not contain query string values.  There is an overload method that accepts a dictionary of query string values.");
            }

            var uri = new StringBuilder(baseApiUrl);

            if (!string.IsNullOrEmpty(route))
            {
                uri.Append("/");

                if (route.EndsWith("/"))
                {
                    uri.Append(route.Substring(0, route.Length - 1));
                }
                else
                {
                    uri.Append(route);
                }
            }

            var queryStringParams = BuildQueryString(queryStringParameters);
            uri.Append(queryStringParams);

            return uri.ToString();
        }

        /// <summary>
        /// Keys and values are URL-encoded and api-version always comes last, e.g. {"q": "a b"}
        /// gives "?q=a+b&amp;api-version=3.0". The result always starts with "?", even when there
        /// are no parameters.
        /// </summary>
        private string BuildQueryString(IDictionary<string, string> queryStringParameters)
        {
            List<string> parameterStrings;

            if (queryStringParameters != null)
            {
                parameterStrings = queryStringParameters.Keys.Select(key =>
                    HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(queryStringParameters[key])).ToList();
                parameterStrings.Add(ApiVersion);
            }
            else
            {
                parameterStrings = new List<string> {ApiVersion};
            }

            var queryString = string.Join("&", parameterStrings.ToArray());
            return "?" + queryString;
        }

		protected enum InvokeHttpVerb
        {
            Get,
            Post,
            Put,
            Delete,
        }
    }
}
