/*
 * Static path and file utilities shared by both storage services. It resolves the app data "Files"
 * folder and the cache "Pictures" folder, creating each one when its path is requested. Deletes
 * and cache writes are wrapped so that IO errors are logged instead of thrown, and ClearStorage
 * empties both folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace BelbeLor.Core.Services
{
    public static class FileHelper
    {
        /// <summary>
        /// A case-insensitive suffix test: only .jpg and .png count, plain or with ".aes" appended,
        /// so ".jpeg" is not treated as an image here.
        /// </summary>
        public static bool IsImageFile(string filename)
        {
            var filenameLower = filename.ToLower();
            return filenameLower.EndsWith(".jpg") ||
                   filenameLower.EndsWith(".png") ||
                   filenameLower.EndsWith(".jpg.aes") ||
                   filenameLower.EndsWith(".png.aes");
        }

        /// <summary>
        /// Resolves to the same directory as GetPicturesStoragePath, so pictures and attachments
        /// share one folder.
        /// </summary>
        public static string GetAttachmentsStoragePath()
        {
            var basePath = FileSystem.AppDataDirectory;
            var path = Path.Combine(basePath, "Files");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public static string GetPicturesCacheStoragePath()
        {
            var basePath = FileSystem.CacheDirectory;
            var path = Path.Combine(basePath, "Pictures");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// A missing file is ignored. Only IOException is caught, so other errors such as
        /// UnauthorizedAccessException still reach the caller.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (IOException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", filePath } });
            }
        }

        /// <summary>
        /// A null name becomes "", which yields the folder path itself; the same holds for the two
        /// path helpers below.
        /// </summary>
        public static string GetPictureFilePath(string filename)
        {
            return Path.Combine(GetPicturesStoragePath(), filename ?? "");
        }

        public static string GetAttachmentFilePath(string filename)
        {
            return Path.Combine(GetAttachmentsStoragePath(), filename ?? "");
        }

        public static string GetPictureFilePathCache(string filename)
        {
            return Path.Combine(GetPicturesCacheStoragePath(), filename ?? "");
        }

        public static string GetPicturesStoragePath()
        {
            var basePath = FileSystem.AppDataDirectory;
            var path = Path.Combine(basePath, "Files");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public static Stream GetFileStream(string filePath, bool writeableStream = false)
        {
            if (writeableStream)
            {
                return File.OpenWrite(filePath);
            }

            return File.OpenRead(filePath);
        }

        /// <summary>
        /// Unlike the crypto service's version, an ".aes" name is not stripped first, so
        /// "photo.jpg.aes" gives "photo.jpg_thumb.jpg" while "photo.png" gives "photo_thumb.jpg".
        /// </summary>
        public static string GetPictureThumbnailFilename(string filename)
        {
            var file = new FileInfo(filename);

            return Path.Combine(GetPicturesCacheStoragePath(), file.Name.Replace(file.Extension, "_thumb.jpg"));
        }

        /// <summary>
        /// Writes into the cache root, not the Pictures subfolder. Returns the file path on
        /// success, or null after logging an IOException.
        /// </summary>
        public static string SaveCache(string filename, MemoryStream stream)
        {
            var filePath = Path.Combine(FileSystem.CacheDirectory, filename);
            try
            {
                using (var outputFile = File.Open(filePath, FileMode.Create))
                {
                    // Rewinds first, so a stream that was just written to is copied from its
                    // start.
                    stream.Position = 0;
                    stream.CopyTo(outputFile);
                    outputFile.Flush();
                    outputFile.Close();
                    return filePath;
                }
            }
            catch (IOException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", filePath } });
            }

            return null;
        }

        /// <summary>
        /// Deletes only top-level files; subfolders and their contents remain.
        /// </summary>
        public static async Task ClearStorage()
        {
            var attachmentsStoragePath = GetAttachmentsStoragePath();

            if (Directory.Exists(attachmentsStoragePath))
            {
                var attachmentFiles = Directory.GetFiles(attachmentsStoragePath);

                foreach (var file in attachmentFiles)
                {
                    DeleteFile(file);
                }
            }

            var picturesStoragePath = GetPicturesCacheStoragePath();
            if (Directory.Exists(picturesStoragePath))
            {
                var pictureFiles = Directory.GetFiles(picturesStoragePath);

                foreach (var file in pictureFiles)
                {
                    // Invalidates the image loader's cache entries before deleting, so views
                    // cannot keep showing removed thumbnails.
                    await ImageService.Instance.InvalidateCacheEntryAsync(file, CacheType.All, true);
                    DeleteFile(file);
                }
            }
        }
    }
}
