/*
 * Registers the core services in Autofac. The authentication and speech-to-text services come from
 * Xamarin.Forms DependencyService global instances and are marked externally owned, so Autofac
 * never disposes them. The remaining services are registered as plain types.
 */
using Autofac;
using Xamarin.Forms;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core
{
    public class IocCoreModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var authService = DependencyService.Get<IAuthenticationService>(DependencyFetchTarget.GlobalInstance);
            // Autofac hands out this same platform instance wherever IAuthenticationService is
            // resolved.
            builder.RegisterInstance(authService)
                .As<IAuthenticationService>()
                .ExternallyOwned();

            // Registering as ILogoutHandler puts FileStorageService into the handler collection
            // that receives logout calls.
            builder.RegisterType<FileStorageService>().As<ILogoutHandler>().As<IFileStorage>();

            var speechToTextService = DependencyService.Get<ISpeechToTextService>(DependencyFetchTarget.GlobalInstance);
            builder.RegisterInstance(speechToTextService)
                .As<ISpeechToTextService>()
                .ExternallyOwned();

            builder.RegisterType<GeoLocatorService>().As<IGeoLocatorService>();

            builder.RegisterType<AppVersionService>().As<IAppVersionService>();
        }
    }
}
