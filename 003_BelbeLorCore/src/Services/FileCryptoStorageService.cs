/*
 * Stores pictures and attachments under the app data "Files" folder. Each saved file is encrypted
 * into an ".aes" copy through the injected cryptography service, and the plain copy is then
 * deleted. Thumbnails go to the cache "Pictures" folder and are built from a plain image: right
 * after a save, before encryption, or later from a temporary decrypted copy. Reads and shares
 * decrypt back to a plain file beside the encrypted one. Filename helpers map between plain,
 * encrypted and thumbnail names, and Logout clears both folders through FileHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class FileCryptoStorageService : ICryptoFileStorage, IFileStorage, ILogoutHandler
    {
        /// <summary>
        /// Performs the actual whole-file encryption and decryption; this class only chooses the
        /// file names passed to it.
        /// </summary>
        private readonly ICryptographyService cryptographyService;
        /// <summary>
        /// Appended to the full plain name, so "photo.jpg" becomes "photo.jpg.aes".
        /// </summary>
        private const string EncryptedFileExtension = ".aes";

        public FileCryptoStorageService(ICryptographyService cryptographyService)
        {
            this.cryptographyService = cryptographyService;
        }

        /// <summary>
        /// Writes the stream as a plain file, builds its thumbnail from it, encrypts it and removes
        /// both the plain copy and the source at imageFilePath. Returns only the encrypted file
        /// name, not a path, e.g. newFilename "photo.jpg" gives "photo.jpg.aes".
        /// </summary>
        public async Task<string> SaveApplicationPicture(string imageFilePath, Stream imageStream, string newFilename)
        {
            var picturePath = GetPicturesStoragePath();
            var newFilePath = Path.Combine(picturePath, newFilename);

            // A file with the same name, plain or encrypted, is replaced, and its thumbnail goes
            // with it so a stale thumbnail is not kept.
            if (File.Exists(newFilePath) || File.Exists(GetEncryptedFilename(newFilePath)))
            {
                File.Delete(newFilePath);
                DeletePictureThumbnail(newFilename);
            }

            if (!Directory.Exists(picturePath))
            {
                Directory.CreateDirectory(picturePath);
            }

            // FileMode.Create truncates a file that is still present at this path.
            using (var fileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
            {
                await imageStream.CopyToAsync(fileStream);
            }

            // Runs while the plain file still exists, because EncryptFile deletes it next;
            // newFilePath is rooted, so the GetAttachmentFilePath call inside keeps it unchanged.
            await GeneratedPictureThumbnail(newFilePath);

            var filename = EncryptFile(newFilePath);

            // The source is removed only after its copy is encrypted; a locked source is logged
            // and left behind rather than failing the save.
            try
            {
                File.Delete(imageFilePath);
            }
            catch (IOException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", imageFilePath } });
            }

            return filename;
        }

        /// <summary>
        /// Same steps as SaveApplicationPicture without encryption: the plain file stays on disk
        /// and the full path, not the name, is returned.
        /// </summary>
        public async Task<string> SaveApplicationPictureUnencrypted(string imageFilePath, Stream imageStream, string newFilename)
        {
            var picturePath = GetPicturesStoragePath();
            var newFilePath = Path.Combine(picturePath, newFilename);

            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
                DeletePictureThumbnail(newFilename);
            }

            if (!Directory.Exists(picturePath))
            {
                Directory.CreateDirectory(picturePath);
            }

            using (var fileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
            {
                await imageStream.CopyToAsync(fileStream);
            }

            await GeneratedPictureThumbnail(newFilePath);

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
        /// Saves into the same folder as pictures, since both paths resolve to the app data "Files"
        /// folder. It builds a thumbnail only for image names, then encrypts the file and returns
        /// the encrypted file name.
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

            // Passing the bare name works because GeneratedPictureThumbnail resolves it against
            // the attachments folder.
            await GeneratedPictureThumbnail(newFilename);

            return EncryptFile(newFilePath);
        }

        public void DeleteFile(string filePath)
        {
            FileHelper.DeleteFile(filePath);
        }

        public string CreateTempImage(string filename)
        {
            return ImageHelper.CreateTempImage(filename);
        }

        /// <summary>
        /// The writable stream comes from File.OpenWrite, which does not truncate, so writing fewer
        /// bytes than the file holds leaves the old trailing bytes.
        /// </summary>
        public Stream GetFileStream(string filePath, bool writeableStream = false)
        {
            if (writeableStream)
            {
                return File.OpenWrite(filePath);
            }

            return File.OpenRead(filePath);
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

        /// <summary>
        /// Encrypts into the ".aes" sibling, then deletes the plain file. If that delete fails, it
        /// is logged, the plain copy stays on disk and the encrypted name is still returned.
        /// </summary>
        private string EncryptFile(string newFilePath)
        {
            var encryptedFile = GetEncryptedFilename(newFilePath);

            cryptographyService.EncryptFile(newFilePath, encryptedFile);

            try
            {
                File.Delete(newFilePath);
            }
            catch (IOException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", newFilePath } });
            }

            // Returns only the name, e.g. ".../Files/photo.jpg" gives "photo.jpg.aes".
            return new FileInfo(encryptedFile).Name;
        }

        /// <summary>
        /// Accepts a bare name or a full path, plain or encrypted. Returns the existing thumbnail
        /// path if one is present, the result of GenerateThumbnail otherwise, or null when the name
        /// is not an image or the file is missing.
        /// </summary>
        public async Task<string> GeneratedPictureThumbnail(string filename)
        {
            if (FileHelper.IsImageFile(filename))
            {
                var decryptedFilename = GetAttachmentFilePath(filename);

                if (File.Exists(decryptedFilename))
                {
                    var thumbFile = GetPictureThumbnailFilename(decryptedFilename);

                    if (!File.Exists(thumbFile))
                    {
                        // Encrypted images are first decrypted beside the encrypted file, and the
                        // thumbnail is built from that plain copy, which is then deleted.
                        if (IsEncryptedFile(filename))
                        {
                            var encFile = GetAttachmentFilePath(filename);
                            decryptedFilename = GetDecryptedFilename(encFile);

                            if (File.Exists(encFile))
                            {
                                cryptographyService.DecryptFile(encFile, decryptedFilename);
                            }
                        }

                        // Drops any copy the image loader has cached for the thumbnail path, so
                        // views do not keep showing an earlier thumbnail.
                        await ImageService.Instance.InvalidateCacheEntryAsync(thumbFile, CacheType.All, true);

                        var thumbnail = ImageHelper.GenerateThumbnail(decryptedFilename, thumbFile);

                        // Only the temporary decrypted copy is deleted; for plain files
                        // decryptedFilename is the original and must stay.
                        if (IsEncryptedFile(filename))
                        {
                            FileHelper.DeleteFile(decryptedFilename);
                        }

                        return thumbnail;
                    }
                    else
                    {
                        return thumbFile;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For an encrypted name this decrypts to a plain file beside it and opens that; this
        /// method does not delete the decrypted copy afterwards.
        /// </summary>
        public Stream OpenReadStream(string filename)
        {
            var file = GetAttachmentFilePath(filename);
            if (IsEncryptedFile(filename))
            {
                var encryptedFile = GetAttachmentFilePath(filename);
                file = GetDecryptedFilename(encryptedFile);
                cryptographyService.DecryptFile(encryptedFile, file);
            }
            
            return File.OpenRead(file);
        }

        public string SaveCache(string filename, MemoryStream stream)
        {
            return FileHelper.SaveCache(filename, stream);
        }

        /// <summary>
        /// Decrypts an encrypted attachment beside its ".aes" file and hands the plain file to the
        /// system share sheet; if the encrypted file or the plain file is missing, the method
        /// returns without sharing.
        /// </summary>
        public async Task ShareFile(string filename)
        {
            var file = GetAttachmentFilePath(filename);
            if (IsEncryptedFile(filename))
            {
                // file is already a rooted path, so this returns it unchanged.
                var fileToUnencrypt = GetAttachmentFilePath(file);
                if (File.Exists(fileToUnencrypt))
                {
                    file = GetDecryptedFilename(fileToUnencrypt);
                    cryptographyService.DecryptFile(fileToUnencrypt, file);
                }
                else
                {
                    return;
                }
            }

            if (File.Exists(file))
            {
                var fileInfo = new FileInfo(file);
                var request = new ShareFileRequest
                {
                    Title = fileInfo.Name,
                    File = new ShareFile(file)
                };
                await Share.RequestAsync(request);
            }
        }

        /// <summary>
        /// Thumbnail names come from the plain name, so "photo.jpg.aes" and "photo.jpg" both map to
        /// "photo_thumb.jpg" in the cache Pictures folder.
        /// </summary>
        public string GetPictureThumbnailFilename(string filename)
        {
            var file = new FileInfo(filename);

            if (IsEncryptedFile(filename))
            {
                file = new FileInfo(GetDecryptedFilename(filename));
            }

            return Path.Combine(FileHelper.GetPicturesCacheStoragePath(), file.Name.Replace(file.Extension, "_thumb.jpg"));
        }

        public void DeletePicture(string filename)
        {
            ImageHelper.DeletePicture(filename);
            DeletePictureThumbnail(filename);
        }

        public async Task SaveAgentLogo(string filename)
        {
            await ImageHelper.SaveAgentLogo(filename);
        }

        public async Task SaveSponsorLogo(string filename)
        {
            await ImageHelper.SaveSponsorLogo(filename);
        }

        public void SaveStreamToFile(string filePath, Stream fileStream)
        {
            using (var targetFile = File.Create(filePath))
            {
                fileStream.CopyTo(targetFile);
            }
        }

        /// <summary>
        /// Case-insensitive, so "PHOTO.JPG.AES" counts as encrypted.
        /// </summary>
        private static bool IsEncryptedFile(string filename)
        {
            var file = new FileInfo(filename);

            return file.Extension.ToLower() == EncryptedFileExtension;
        }

        /// <summary>
        /// Returns null only when the path has no directory part, as for a root path.
        /// </summary>
        public string GetEncryptedFilename(string filename)
        {
            var file = new FileInfo(filename);
            return file.DirectoryName != null ? Path.Combine(file.DirectoryName, file.Name + EncryptedFileExtension) : null;
        }

        /// <summary>
        /// Removes the ".aes" text from the name, e.g. "photo.jpg.aes" gives "photo.jpg"; a name
        /// without it comes back unchanged, joined to its directory.
        /// </summary>
        public string GetDecryptedFilename(string filename)
        {
            var file = new FileInfo(filename);

            return Path.Combine(file.DirectoryName, file.Name.Replace(EncryptedFileExtension, ""));
        }

        /// <summary>
        /// Same folder as FileHelper.GetAttachmentsStoragePath, created on first use.
        /// </summary>
        private string GetPicturesStoragePath()
        {
            var basePath = FileSystem.AppDataDirectory;
            var path = Path.Combine(basePath, "Files");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Any exception while deleting is logged, so a locked thumbnail does not stop the save or
        /// delete that called this.
        /// </summary>
        private void DeletePictureThumbnail(string filename)
        {
            var thumbFilename = GetPictureThumbnailFilename(filename);

            if (File.Exists(thumbFilename))
            {
                try
                {
                    File.Delete(thumbFilename);
                }
                catch (Exception exception)
                {
                    var props = new Dictionary<string, string>
                    {
                        {"Filename", thumbFilename}
                    };
                    Crashes.TrackError(exception, props);
                }
            }
        }

        /// <summary>
        /// Removes the top-level files in the attachments folder and in the cache Pictures folder.
        /// </summary>
        public async Task Logout()
        {
            await FileHelper.ClearStorage();
        }
    }
}
