/*
 * Binds the generic cloud data service to the "attachments" route for Attachment models, with
 * caching left at its default of off.
 */
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{
    public class AttachmentCloudDataService: CloudDataService<Attachment>
    {
        public AttachmentCloudDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService,
            ICoreAppSettings appSettings) :
            base("attachments", environmentService, authenticationService, appSettings)
        {
        }
    }
}
