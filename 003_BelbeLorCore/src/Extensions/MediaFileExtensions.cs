/*
 * Builds a file name from a given id plus the extension of the media file's path.
 */
using System.IO;
using Plugin.Media.Abstractions;

namespace BelbeLor.Core.Extensions
{
    public static class MediaFileExtensions
    {
        public static string GetIdFileName(this MediaFile file, string id)
        {
            FileInfo f = new FileInfo(file.Path);            
            return id + f.Extension;
        }
    }
}
