/*
 * Plain-file counterpart of the encrypting storage service: it implements the same storage
 * interface but saves pictures and attachments unencrypted in the app data "Files" folder and
 * returns full paths. Thumbnails are rebuilt into the cache "Pictures" folder on every save. Most
 * path and delete work is handed to FileHelper and ImageHelper, and Logout clears stored files
 * through FileHelper.ClearStorage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class FileStorageService : IFileStorage, ILogoutHandler
    {
        /// <summary>
        /// Copies the stream to Files/newFilename, replacing an earlier file of that name and its
        /// thumbnail, builds a new thumbnail and then deletes the source at imageFilePath. Returns
        /// the full new path.
        /// </summary>
        public async Task<string> SaveApplicationPicture(string imageFilePath, Stream imageStream, string newFilename)
        {
            var picturePath = GetPicturesStoragePath();
            var newFilePath = Path.Combine(picturePath, newFilename);

            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
                ImageHelper.DeletePictureThumbnail(newFilename);
            }

            if (!Directory.Exists(picturePath))
            {
                Directory.CreateDirectory(picturePath);
            }

            using (var fileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
            {
                await imageStream.CopyToAsync(fileStream);
            }

            // Runs after the using block has closed the file, so the thumbnail is built from the
            // complete image.
            await GeneratedPictureThumbnail(newFilename);

            // A failed delete of the source is logged and does not fail the save.
            try
            {
                File.Delete(imageFilePath);
            }
            catch (IOException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", imageFilePath } });
            }

            return newFilePath;
        }

        /// <summary>
        /// Uses the same folder as pictures. An existing file with that name is deleted first, and
        /// a thumbnail is built only when the name is an image.
        /// </summary>
        public async Task<string> SaveApplicationFile(Stream sourceFileStream, string newFilename)
        {
            var attachmentsPath = FileHelper.GetAttachmentsStoragePath();
            var newFilePath = Path.Combine(attachmentsPath, newFilename);

            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }

            if (!Directory.Exists(attachmentsPath))
            {
                Directory.CreateDirectory(attachmentsPath);
            }

            using (var fileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
            {
                await sourceFileStream.CopyToAsync(fileStream);
            }

            await GeneratedPictureThumbnail(newFilename);

            return newFilePath;
        }

        public string CreateTempImage(string filename)
        {
            return ImageHelper.CreateTempImage(filename);
        }

        public async Task SaveAgentLogo(string filename)
        {
            await ImageHelper.SaveAgentLogo(filename);
        }

        public async Task SaveSponsorLogo(string filename)
        {
            await ImageHelper.SaveSponsorLogo(filename);
        }

        private string GetPicturesStoragePath()
        {
            return FileHelper.GetPicturesStoragePath();
        }

        public void DeleteFile(string filePath)
        {
            FileHelper.DeleteFile(filePath);
        }

        public string GetPictureFilePath(string filename)
        {
            return FileHelper.GetPictureFilePath(filename);
        }

        public string GetAttachmentFilePath(string filename)
        {
            return FileHelper.GetAttachmentFilePath(filename);
        }

        public string GetPictureFilePathCache(string filename)
        {
            return FileHelper.GetPictureFilePathCache(filename);
        }

        public async Task Logout()
        {
            await FileHelper.ClearStorage();
        }

        /// <summary>
        /// Does not check for an existing thumbnail: it drops the loader cache entry for the path
        /// and calls GenerateThumbnail each time. Returns null for non-image names or missing
        /// files.
        /// </summary>
        public async Task<string> GeneratedPictureThumbnail(string filename)
        {
            if (FileHelper.IsImageFile(filename))
            {
                // Looks in the Files folder, which also holds attachments, so attachment images
                // resolve here too.
                var pictureFullPath = GetPictureFilePath(filename);

                if (File.Exists(pictureFullPath))
                {
                    var thumbFile = GetPictureThumbnailFilename(filename);
                    await ImageService.Instance.InvalidateCacheEntryAsync(thumbFile, CacheType.All, true);

                    return ImageHelper.GenerateThumbnail(pictureFullPath, thumbFile);
                }
            }

            return null;
        }

        /// <summary>
        /// Only delegates to ImageHelper; this class makes no separate thumbnail delete here.
        /// </summary>
        public void DeletePicture(string filename)
        {
            ImageHelper.DeletePicture(filename);
        }

        /// <summary>
        /// Example: "photo.png" maps to "photo_thumb.jpg" in the cache Pictures folder.
        /// </summary>
        public string GetPictureThumbnailFilename(string filename)
        {
            return FileHelper.GetPictureThumbnailFilename(filename);
        }

        /// <summary>
        /// Writable streams use File.OpenWrite, which keeps any existing bytes past the end of what
        /// is written.
        /// </summary>
        public Stream GetFileStream(string filePath, bool writeableStream = false)
        {
            if (writeableStream)
            {
                return File.OpenWrite(filePath);
            }

            return File.OpenRead(filePath);
        }

        public void SaveStreamToFile(string filePath, Stream fileStream)
        {
            using (var targetFile = File.Create(filePath))
            {
                fileStream.CopyTo(targetFile);
            }
        }

        public string SaveCache(string filename, MemoryStream stream)
        {
            return FileHelper.SaveCache(filename, stream);
        }

        /// <summary>
        /// filename is used as a path exactly as given. It is not resolved against the storage
        /// folder, and nothing here checks that it exists.
        /// </summary>
        public async Task ShareFile(string filename)
        {
            var file = new FileInfo(filename);
            var request = new ShareFileRequest
            {
                Title = file.Name,
                File = new ShareFile(filename)
            };
            await Share.RequestAsync(request);
        }

        /// <summary>
        /// Opens the given path directly, unlike the crypto service, which resolves names against
        /// the attachments folder.
        /// </summary>
        public Stream OpenReadStream(string filename)
        {
            return File.OpenRead(filename);
        }
    }
}
