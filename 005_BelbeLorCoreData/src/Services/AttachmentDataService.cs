/*
 * Stores attachments in SQLite through the shared CRUD base and records which direction each row
 * still needs to sync. A row created or updated from cloud data is marked for download. A row
 * changed locally is marked for upload. Each flag is the opposite of the other.
 */
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Services
{
    public class AttachmentDataService : CrudDataServiceSqliteNet<Attachment, AttachmentEntity> {
        public AttachmentDataService(ICloudDataService<Attachment> attachmentCloudDataService, 
            IDatabaseUtilitiesService databaseUtilitiesService):
            base(attachmentCloudDataService, databaseUtilitiesService)
        {
        }

        protected override AttachmentEntity CreateNewDbItem(bool fromCloud, Attachment item) {
            var newDbItem = base.CreateNewDbItem(fromCloud, item);
            newDbItem.NeedsDownloadingFromCloud = fromCloud;
            newDbItem.NeedsUploadingToCloud = !fromCloud;
            return newDbItem;
        }
        
        protected override void UpdateDbItem(Attachment item, bool fromCloud, AttachmentEntity dbItem) {
            // The flags are set after the base update, so these values are the ones the row keeps.
            base.UpdateDbItem(item, fromCloud, dbItem);                        
            dbItem.NeedsDownloadingFromCloud = fromCloud;
            dbItem.NeedsUploadingToCloud = !fromCloud;            
        }
    }
}
