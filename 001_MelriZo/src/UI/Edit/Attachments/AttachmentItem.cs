/*
 * Holds one attachment's Filename and UserFilename strings plus its AttachmentItemType, with no
 * logic.
 */
using System;

namespace MelriZo.UI.Edit.Attachments
{
    public class AttachmentItem
    {
        public string Filename { get; set; }
        public string UserFilename { get; set; }
        public AttachmentItemType Type { get; set; }
    }
}
