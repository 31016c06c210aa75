/*
 * Plain data holder pairing a thumbnail file name with a full file name.
 */
namespace MelriZo.UI.Edit.Views
{
    public class GalleryPictureViewModel
    {
        public string ThumbnailFilename { get; set; }
        public string Filename { get; set; }
    }
}
