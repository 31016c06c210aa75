/*
 * Declares the platform file operations the core code relies on: saving pictures and arbitrary
 * files under new names, resolving picture, attachment and cache paths, making and naming
 * thumbnails, deleting pictures and files, storing agent and sponsor logos, opening and writing
 * streams, caching in-memory data and sharing a file. Several member names match static
 * ImageHelper methods.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using SkiaSharp;

namespace BelbeLor.Core.Interfaces
{
    public interface IFileStorage
    {
        Task<string> SaveApplicationPicture(string imageFilePath, Stream imageStream, string newFilename);
        Task<string> SaveApplicationFile(Stream sourceFileStream, string newFilename);
        void DeleteFile(string filePath);
        string CreateTempImage(string filename);
        /// <summary>
        /// writeableStream defaults to false, so callers request a read-only stream unless they
        /// pass true.
        /// </summary>
        Stream GetFileStream(string filePath, bool writeableStream = false);

        String GetPictureFilePath(string filename);
        String GetAttachmentFilePath(string filename);        
        String GetPictureFilePathCache(string filename);        

        Task<string> GeneratedPictureThumbnail(string filename);
        string GetPictureThumbnailFilename(string filename);
        void DeletePicture(string filename);
        Task SaveAgentLogo(string filename);
        Task SaveSponsorLogo(string filename);

        void SaveStreamToFile(string filePath, Stream fileStream);

        string SaveCache(string filename, MemoryStream stream);

        Task ShareFile(string filename);

        Stream OpenReadStream(string filename);

    }
}
