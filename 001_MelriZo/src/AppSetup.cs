/*
 * Registers Autofac modules from the core data, core UI and application assemblies, in that order,
 * into the builder supplied by the base setup class.
 */
using Autofac;
using System.Reflection;
using BelbeLor.Core;
using BelbeLor.Core.Data;

namespace MelriZo
{
    public sealed class AppSetup : AppIocSetup
    {
        protected override void Register()
        {
            Assembly dataAssembly = typeof(IocCoreDataModule).Assembly;
            // Only modules assignable to the given module type are registered from each assembly;
            // any other modules there are skipped.
            Builder.RegisterAssemblyModules(typeof(IocCoreDataModule), dataAssembly);

            Assembly uiAssembly = typeof(BelbeLor.Core.UI.IocCoreUIModule).Assembly;
            Builder.RegisterAssemblyModules(typeof(BelbeLor.Core.UI.IocCoreUIModule), uiAssembly);

            Assembly appAssembly = typeof(IocBelraToModule).Assembly;
            Builder.RegisterAssemblyModules(typeof(IocBelraToModule), appAssembly);
        }
    }
}
