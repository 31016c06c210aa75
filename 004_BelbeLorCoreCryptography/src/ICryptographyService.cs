/*
 * Defines encryption of strings to Base64 text and of files to files, each with a matching decrypt
 * method.
 */
using System.Security.Cryptography;

namespace BelbeLor.Core.Cryptography
{
    public interface ICryptographyService
    {
        string Encrypt(string dataToEncrypt);
        void EncryptFile(string filename, string outputFilename);

        string Decrypt(string dataToDecrypt);
        void DecryptFile(string sourceFilename, string outputFilename);
    }
}
