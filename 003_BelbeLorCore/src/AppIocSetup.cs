/*
 * Sets up one Autofac container for the whole app, which is shared through static properties. A
 * concrete subclass is constructed, which stores a fresh ContainerBuilder and publishes itself as
 * Current. Calling BuildContainer then adds the core modules, runs the subclass's Register hook
 * and builds the container. The static Container stays unset until BuildContainer finishes.
 */
using Autofac;
using System.Reflection;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core
{
    public abstract class AppIocSetup
    {
        protected AppIocSetup()
        {
            Builder = new ContainerBuilder();
            // Current always points at the most recently constructed setup, so creating a second
            // subclass instance replaces the first one here.
            Current = this;
        }

        protected readonly ContainerBuilder Builder;
        public static IContainer Container { get; protected set; }
        public static AppIocSetup Current { get; protected set; }

        private bool initialized;

        protected abstract void Register();

        public void BuildContainer(bool includeCoreModule = true)
        {
            // The guard is per instance, so repeat calls on the same setup do nothing. A different
            // instance would build again and overwrite Container.
            if (initialized)
            {
                return;
            }

            if (includeCoreModule)
            {
                var core = typeof(AppIocSetup).Assembly;

                // This registers every module in the core assembly that is assignable to
                // IocCoreModule. It runs before Register, so a subclass registration for the same
                // service becomes Autofac's default.
                Builder.RegisterAssemblyModules(typeof(IocCoreModule), core);
            }

            Register();

            Container = Builder.Build();

            initialized = true;
        }
    }
}
