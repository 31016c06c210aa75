/*
 * Attachment model with a stored file name and a user-facing file name; its id is a bare GUID with
 * no prefix.
 */
namespace BelbeLor.Core.Data.Models
{
    public class Attachment : ModelBase
    {
        public Attachment() : base()
        {
        }

        public string Filename { get; set; }

        public string UserFilename { get; set; }
    }
}
