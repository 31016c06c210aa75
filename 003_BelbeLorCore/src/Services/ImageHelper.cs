/*
 * Handles picture files on disk with SkiaSharp: decoding an image, writing a resized JPEG copy,
 * making an editable temporary copy, deleting a picture with its thumbnail, and producing agent
 * and sponsor logos. Storage and cache folders come from FileHelper. Most failures in
 * thumbnailing, copying and deleting are reported to App Center Crashes instead of thrown, so
 * callers must check results. The logo methods then invalidate the FFImageLoading cache entry for
 * the new thumbnail so that views reload it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FFImageLoading;
using SkiaSharp;
using Microsoft.AppCenter.Crashes;
using FFImageLoading.Cache;

namespace BelbeLor.Core.Services
{
    public static class ImageHelper
    {
        /// <summary>
        /// Decodes the picture, scales it so its shorter side is 1500 pixels while keeping the
        /// aspect ratio, writes it as JPEG at quality 80 to thumbFile and returns that path. It
        /// returns an empty string when the source is missing, cannot be decoded, or any step
        /// throws.
        /// </summary>
        public static string GenerateThumbnail(string pictureFullPath, string thumbFile)
        {            
            if (File.Exists(pictureFullPath))
            {
                try
                {
                    using (var bitmap = LoadBitmap(pictureFullPath))
                    {
                        if (bitmap != null)
                        {
                            // Both sides start at 1500 and only the longer side is recomputed, so
                            // small images are enlarged rather than left alone. For example, 3000
                            // wide by 4000 high gives 1500 by 2000, 4000 by 3000 gives 2000 by
                            // 1500, and a square takes the else branch and stays 1500 by 1500.
                            int newHeight = 1500;
                            int newWidth = 1500;

                            if (bitmap.Height > bitmap.Width)
                            {
                                // The double cast keeps the ratio fractional; integer division
                                // 1500 / 3000 would give 0 and a zero height.
                                newHeight = (int)(bitmap.Height * ((double)newWidth / bitmap.Width));
                            }
                            else
                            {
                                newWidth = (int)(bitmap.Width * ((double)newHeight / bitmap.Height));
                            }

                            var info = new SKImageInfo(newWidth, newHeight);
                            using (SKBitmap resized = bitmap.Resize(info, SKFilterQuality.Medium))
                            {
                                using (var image = SKImage.FromBitmap(resized))
                                {
                                    // Encoding finishes before anything is written, so a failed
                                    // encode throws into the catch without this call creating the
                                    // file.
                                    using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 80))
                                    {
                                        File.WriteAllBytes(thumbFile, data.ToArray());
                                        return thumbFile;
                                    }
                                }
                            }                        
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The exception is recorded, not rethrown, and execution falls through to the
                    // empty-string return.
                    Crashes.TrackError(exc);
                }
            }
            return "";
        }

        /// <summary>
        /// Loads the bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="pictureFilename">Picture filename.</param>
        private static SKBitmap LoadBitmap(string pictureFilename)
        {
            using (var stream = File.OpenRead(pictureFilename))
            {
                // create the SKManagedStream
                using (var managedStream = new SKManagedStream(stream))
                {
                    using (SKCodec codec = SKCodec.Create(managedStream))
                    {
                        // create a bitmap to decode into
                        SKBitmap bitmap = new SKBitmap(codec.Info);

                        // decode
                        var result = codec.GetPixels(bitmap.Info, bitmap.GetPixels());
                        // IncompleteInput counts as success, so a truncated file still yields a
                        // partly decoded bitmap. Any other result disposes the bitmap and returns
                        // null, which GenerateThumbnail treats as no thumbnail.
                        if (result == SKCodecResult.Success || result ==  SKCodecResult.IncompleteInput)
                            return bitmap;
                        else
                        {
                            bitmap.Dispose();
                            return null;
                        }
                    }
                }                
            }            
        }

        /// <summary>
        /// Copies the stored picture into the pictures cache folder, swapping the extension for
        /// _edit.jpg (photo12.png becomes photo12_edit.jpg), and returns that path. The path is
        /// returned even after a caught IOException, so the file may not exist.
        /// </summary>
        public static string CreateTempImage(string filename)
        {
            var file = new FileInfo(filename);

            var filenameWithPath = FileHelper.GetPictureFilePath(filename);

            //Save temp file editor picture
            var tempEditFilename = Path.Combine(FileHelper.GetPicturesCacheStoragePath(), file.Name.Replace(file.Extension, "_edit.jpg"));
            try
            {
                // File.Copy without overwrite throws if the target exists, so any earlier edit
                // copy is removed first.
                if (File.Exists(tempEditFilename))
                {
                    File.Delete(tempEditFilename);
                }
                File.Copy(filenameWithPath, tempEditFilename);
            }
            catch (IOException exc)
            {
                 Crashes.TrackError(exc
                                        , new Dictionary<string, string>
                                        {
                                            {"Filename",filename},
                                            {"EditFilename",tempEditFilename}
                                        });
            }
            return tempEditFilename;
        }

        /// <summary>
        /// Deletes the stored picture, then its thumbnail. The thumbnail is tried only when the
        /// main file existed, and it is tried even if deleting the main file failed.
        /// </summary>
        public static void DeletePicture(string filename)
        {
            //Delete Picture             
            string fileWithPath = FileHelper.GetPictureFilePath(filename);
            if (File.Exists(fileWithPath))
            {
                try
                {
                    File.Delete(fileWithPath);
                }
                catch(Exception exc)
                {
                    var properties = new Dictionary<string,string>
                    {
                        {"Filename",fileWithPath}
                    };
                    Crashes.TrackError(exc, properties);
                }
                DeletePictureThumbnail(filename);
            }
        }

        /// <summary>
        /// Resolves the thumbnail name through FileHelper and deletes the file if present, logging
        /// errors with the path instead of throwing.
        /// </summary>
        public static void DeletePictureThumbnail(string filename)
        {
            //Delete Picture Thumbnail
            string fileWithPath = FileHelper.GetPictureThumbnailFilename(filename);
            if (File.Exists(fileWithPath))
            {
                try
                {
                    File.Delete(fileWithPath);
                }
                catch(Exception exc)
                {
                    var properties = new Dictionary<string,string>
                    {
                        {"Filename",fileWithPath}
                    };
                    Crashes.TrackError(exc, properties);
                }                
            }
        }
        
        /// <summary>
        /// Writes a resized copy of the stored picture as the agent logo in the cache folder and
        /// leaves the source file in place.
        /// </summary>
        public static async System.Threading.Tasks.Task SaveAgentLogo(string filename)
        { 
            var cacheFolder = FileHelper.GetPicturesCacheStoragePath();
            string newFileFullPath = Path.Combine(FileHelper.GetPicturesStoragePath(), filename);  
            string thumbFile = Path.Combine(cacheFolder, ApplicationConstants.AgentLogoFilename);
            // The result is ignored: if thumbnailing fails, any earlier logo file stays and the
            // cache is still invalidated.
            GenerateThumbnail(newFileFullPath, thumbFile);
            // Clears the memory and disk cache for this path, because the logo name never changes
            // and a cached image would otherwise keep showing.
            await ImageService.Instance.InvalidateCacheEntryAsync(thumbFile, CacheType.All, true);
        }

        /// <summary>
        /// Keeps a full copy of the chosen picture as sponsorlogo.jpg in pictures storage,
        /// overwriting any earlier one, and builds the thumbnail from the source picture.
        /// </summary>
        public static async System.Threading.Tasks.Task SaveSponsorLogo(string filename)
        {     
            var savePath = FileHelper.GetPicturesStoragePath();   
            string newFileFullPath = Path.Combine(savePath, filename);

            var thumbFile = FileHelper.GetPictureThumbnailFilename(ApplicationConstants.SponsorLogoFilename);            
            // This copy is not wrapped in try, so a missing source or IO error reaches the caller
            // before any thumbnail is made.
            File.Copy(newFileFullPath, Path.Combine(savePath, ApplicationConstants.SponsorLogoFilename), true);            
            GenerateThumbnail(newFileFullPath, thumbFile);
            // Same invalidation as for the agent logo, since the thumbnail name is fixed.
            await ImageService.Instance.InvalidateCacheEntryAsync(thumbFile, CacheType.All, true);
        }
    }
}
