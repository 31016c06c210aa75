/*
 * Registers the UI services with Autofac: dialogs, the fingerprint plugin's shared instance, and a
 * camera service that initializes itself once activated.
 */
using Autofac;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.Services;
namespace BelbeLor.Core.UI
{
    public class IocCoreUIModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DialogService>()
                .As<IDialogService>();

            // ExternallyOwned keeps Autofac from disposing the plugin's shared instance.
            builder.RegisterInstance(CrossFingerprint.Current)
                .As<IFingerprint>()
                .ExternallyOwned();

            builder.RegisterType<CameraService>()
                .As<ICameraService>()
                .OnActivated(async e => await e.Instance.Initialize());
        }
    }
}
