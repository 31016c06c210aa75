/*
 * Reads the UI culture and sets one culture for formatting and resources, on this thread and as
 * the default for threads created later.
 */
using System.Globalization;
using BelbeLor.Core.Interfaces;
using MelriZo.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof (Localize))]
namespace MelriZo.Droid.Services {
    /// <summary>
    /// The device's culture, applied to every thread of the app.
    /// </summary>
    internal class Localize : ILocalize {
        public CultureInfo GetCurrentCultureInfo() {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci) {
            // The current-thread settings affect only the calling thread. The default settings
            // cover new threads.
            CultureInfo.CurrentCulture = ci;
            CultureInfo.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }
}
