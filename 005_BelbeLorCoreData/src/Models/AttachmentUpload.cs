/*
 * Upload result holding the stored file name and an error message.
 */
namespace BelbeLor.Core.Data.Models
{
    public class AttachmentUpload
    {
        public string FileName { get; set; }

        public string ErrorMessage { get; set; }
    }
}
