/*
 * Attachment kinds with implicit values: Image 0, Video 1, File 2.
 */
namespace MelriZo.UI.Edit.Attachments
{
    public enum AttachmentItemType
    {
        Image,
        Video,
        File
    }
}
