/*
 * Fetches a configuration for this platform and app version from a config API and keeps it in a
 * static field that every instance exposes through Config. Subclasses supply Initialize, and
 * LoadConfigFromApi is the protected loader they can call. A failed fetch, an empty response or a
 * cancelled connectivity prompt leaves the previous configuration in place.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
	public abstract class EnvironmentServiceCore : IEnvironmentService
	{
		private readonly ICoreAppSettings appSettings;

        /// <summary>
        /// Static, so all instances and subclasses share it; this class sets it only when a
        /// response body is non-empty.
        /// </summary>
        public static EnvironmentConfig CurrentConfig;

		public EnvironmentConfig Config => CurrentConfig;

        public abstract Task Initialize();

        protected EnvironmentServiceCore(ICoreAppSettings appSettings)
        {
	        this.appSettings = appSettings;
        }

		protected async Task LoadConfigFromApi(string configApiUrl, string version)
        {
	        try
	        {
		        //if the device isn't connected to the internet, we have an issue
		        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
		        {
			        // Choosing Retry goes on with the request without checking connectivity again;
			        // Cancel returns and leaves CurrentConfig unchanged.
			        var retryConnection = await Application.Current.MainPage.DisplayAlert("No Internet", "This application requires an active internet connection.  Please make sure your device is connected, and then tap Retry.", "Retry", "Cancel");

			        if (!retryConnection)
			        {
						return;
			        }
		        }
		        
		        var client = new RestApiService("config", configApiUrl, appSettings);
				// The route is the lowercased platform name plus the version, e.g. RuntimePlatform
				// "iOS" with version v gives "ios/v".
				var route = $"{Device.RuntimePlatform.ToLower()}/{version}";
				var data = await client.Get(route);

				if (!string.IsNullOrEmpty(data))
				{
					CurrentConfig = JsonConvert.DeserializeObject<EnvironmentConfig>(data);
				}
	        }
	        catch (Exception exception)
			{
				// Any failure, including malformed JSON, is reported and swallowed, so callers get
				// no exception and must cope with a null or stale Config.
				Crashes.TrackError(exception);
			}
        }
	}	
}
