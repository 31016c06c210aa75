/*
 * Registers the data-layer services with Autofac, mapping each concrete type to the interfaces it
 * is resolved by. The cloud data services and the categories service are also registered as
 * ICachedDataService, so they can all be resolved together as a set of cached services.
 * UserDataService, CloudSyncService and DatabaseUtilitiesService are also registered as
 * ILogoutHandler. Registrations without SingleInstance use Autofac's default of a new instance per
 * resolve.
 */
using Autofac;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Services;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Locations;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data {
    public class IocCoreDataModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // One shared instance serves both IDatabaseUtilitiesService and ILogoutHandler.
            builder.RegisterType<DatabaseUtilitiesService>().As<IDatabaseUtilitiesService>()
                .As<ILogoutHandler>().SingleInstance();

            // A new instance is made per resolve, but the cache in CloudDataService<T> is static
            // per model type, so every AgentCloudDataService instance shares the same cached
            // agents.
            builder.RegisterType<AgentCloudDataService>()
                .As<IAgentCloudDataService>()
                .As<ICachedDataService>()
                .As<ICloudDataService<Agent>>();
            
            builder.RegisterType<PdfCloudService>()
                .As<IPdfCloudService>();
            
            builder.RegisterType<CategoriesDataService>()
                .As<ICachedDataService>()
                .As<ICategoriesDataService>();
            
            builder.RegisterType<AttachmentBlobCloudService>()
                .As<IAttachmentBlobCloudService>();

            builder.RegisterType<AttachmentCloudDataService>()
                .As<ICachedDataService>()
                .As<ICloudDataService<Attachment>>();
            
            // The same concrete type is exposed both with and without the entity type parameter,
            // so callers can depend on either form.
            builder.RegisterType<AttachmentDataService>()
                .As<ICrudDataService<Attachment, AttachmentEntity>>()
                .As<ICrudDataService<Attachment>>();

            builder.RegisterType<ChangesCloudService>()
                .As<IChangesCloudService>();

            builder.RegisterType<CloudSyncDataService>().As<ICloudSyncDataService>();
            // Single instance, so the sync service and its logout handler are the same object.
            builder.RegisterType<CloudSyncService>()
                .As<ILogoutHandler>()
                .As<ICloudSyncService>()
                .SingleInstance();

            builder.RegisterType<ContentsCloudDataService>()
                .As<ICachedDataService>()
                .As<ICloudDataService<Content>>();

            // Also a logout handler, so it is among the handlers resolved as ILogoutHandler. Single
            // instance so the logout handler cancels the profile refresh the service scheduled.
            builder.RegisterType<UserDataService>()
                .As<IUserDataService>()
                .As<ILogoutHandler>()
                .SingleInstance();

            builder.RegisterType<LocationCloudDataService>()
                .As<ICachedDataService>()
                .As<ICloudDataService<Location>>();
            
            builder.RegisterType<PlacesDataService>()
                .As<IPlacesDataService>();
            
            builder.RegisterType<HelpDataService>()
                .As<IHelpDataService>();
            
            builder.RegisterType<InformationCloudDataService>()
                .As<ICachedDataService>()
                .As<ICloudDataService<Information>>();
            
            builder.RegisterType<PurchasesDataService>()
                .As<IPurchasesDataService>();
        }
    }
}
