/*
 * Attachment database row extending EntityBase with cloud upload and download pending flags and a
 * download attempt counter.
 */
namespace BelbeLor.Core.Data.Entities
{
    public class AttachmentEntity : EntityBase
    {
        public bool NeedsUploadingToCloud { get; set; }

        public bool NeedsDownloadingFromCloud { get; set; }

    public int DownloadAttempts { get; set; }
    }
}
