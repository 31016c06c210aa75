/*
 * Extends file storage with mapping between encrypted and decrypted file names, and a picture save
 * that bypasses encryption.
 */
using System.Threading.Tasks;
using System.IO;

namespace BelbeLor.Core.Interfaces
{
    public interface ICryptoFileStorage : IFileStorage
    {
        string GetDecryptedFilename(string filename);
        string GetEncryptedFilename(string filename);

        Task<string> SaveApplicationPictureUnencrypted(string imageFilePath, Stream imageStream, string newFilename);
    }
}
