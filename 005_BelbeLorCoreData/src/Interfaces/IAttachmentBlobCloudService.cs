/*
 * Uploads an attachment stream to cloud storage, optionally under an owner id, returning a file
 * name or an error. Downloads by id into a caller-supplied stream, returning success as a bool.
 */
using System.IO;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IAttachmentBlobCloudService
    {
        Task<AttachmentUpload> UploadAttachment(string fileName, Stream fileStream);

        Task<AttachmentUpload> UploadAttachment(string fileName, Stream fileStream, string ownerId);

        Task<bool> DownloadAttachment(string id, Stream fileStream, string ownerId = null);
    }
}
