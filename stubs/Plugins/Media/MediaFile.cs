// Stands in for Plugin.Media, which is not served: a media file is a file on disk.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return GetStream();
        }
    }
}
