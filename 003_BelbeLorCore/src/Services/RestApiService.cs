/*
 * Wraps HttpApiClient with GET, POST, PUT and DELETE methods that each forward to InvokeRequest
 * with an optional route. GET adds optional query parameters, POST and PUT send a JSON body, and
 * every method returns the response as a string.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Collections.Generic;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class RestApiService : HttpApiClient
    {
        /// <summary>
        /// Takes the API URL directly and passes no authentication service to the base client.
        /// </summary>
        public RestApiService(string baseApiRoute, string apiUrl, ICoreAppSettings appSettings) : base(baseApiRoute, apiUrl, null, appSettings)
        {
        }

        /// <summary>
        /// Reads Config.ApiUrl once, while constructing, so Config must be available here and later
        /// changes to it are not picked up.
        /// </summary>
        public RestApiService(string baseApiRoute, IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings) 
            : base(baseApiRoute, environmentService.Config.ApiUrl, authenticationService, appSettings)
        {
        }

        public async Task<string> Get(string route = "", IDictionary<string, string> queryStringParameters = null)
        {
            return await InvokeRequest(InvokeHttpVerb.Get, "", route, queryStringParameters);
        }

        /// <summary>
        /// Query-only overload that uses the base route with no sub-route.
        /// </summary>
        public async Task<string> Get(IDictionary<string, string> queryStringParameters)
        {
            return await InvokeRequest(InvokeHttpVerb.Get, "", "", queryStringParameters);
        }

        /// <summary>
        /// Body requests pass no query parameters; the route defaults to the base route.
        /// </summary>
        public async Task<string> Post(string json, string route = "")
        {
            return await InvokeRequest(InvokeHttpVerb.Post, json, route, null);
        }

        public async Task<string> Put(string json, string route = "")
        {
            return await InvokeRequest(InvokeHttpVerb.Put, json, route, null);
        }

        public async Task<string> Delete(string route = "")
        {
            return await InvokeRequest(InvokeHttpVerb.Delete, "", route, null);
        }
    }
}
