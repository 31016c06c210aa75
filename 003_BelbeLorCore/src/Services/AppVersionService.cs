/*
 * Exposes the installed app's version string from Xamarin.Essentials AppInfo.
 */
using System;
using Xamarin.Essentials;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class AppVersionService : IAppVersionService
    {
        public string Version => AppInfo.VersionString;
    }
}
