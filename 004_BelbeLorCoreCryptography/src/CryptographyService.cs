/*
 * Encrypts and decrypts strings and files with the Base64 key and IV from the injected config.
 * Each output starts with a 32-byte random prefix. Strings pass through CryptographyHelper as
 * Base64 text. Files are streamed in 1 MiB chunks with the same prefix-then-ciphertext layout, so
 * DecryptFile reads back what EncryptFile writes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelbeLor.Core.Cryptography
{
    public class CryptographyService : ICryptographyService
    {
        private readonly ICryptographyConfig config;
        private const int SaltSize = 32;
        private const int FileBufferSize = 1048576;

        public CryptographyService(ICryptographyConfig config)
        {
            this.config = config;
        }



        public string Encrypt(string dataToEncrypt)
        {
            return CryptographyHelper.Encrypt(Encoding.UTF8.GetBytes(dataToEncrypt), config.EncryptionKey, config.IV, SaltSize);
        }


        public void EncryptFile(string filename, string outputFilename)
        {
            var salt = CryptographyHelper.GenerateRandomBytes(SaltSize);

            // FileMode.Create truncates any existing output file.
            var fsOutputFile = new FileStream(outputFilename, FileMode.Create);
            var aes = CryptographyHelper.GetAesCryptoService(config.EncryptionKey, config.IV);

            // The prefix is written in clear before the CryptoStream wraps the file, so only what
            // follows is ciphertext.
            fsOutputFile.Write(salt, 0, salt.Length);
            var cs = new CryptoStream(fsOutputFile, aes.CreateEncryptor(), CryptoStreamMode.Write);
            FileStream fsInputFile = null;

            try
            {
                fsInputFile = File.OpenRead(filename);

                var buff = new byte[FileBufferSize];

                int bytesRead;
                while ((bytesRead = fsInputFile.Read(buff, 0, buff.Length)) > 0)
                {
                    cs.Write(buff, 0, bytesRead);
                }
            }
            finally
            {
                fsInputFile?.Close();
                // Closing the CryptoStream writes the final padded block and closes the file under
                // it, so it has to come before fsOutputFile.Close.
                cs.Close();
                fsOutputFile.Close();
            }
        }



        public string Decrypt(string dataToDecrypt)
        {
            return CryptographyHelper.Decrypt(Convert.FromBase64String(dataToDecrypt), config.EncryptionKey, config.IV, SaltSize);
        }

        public void DecryptFile(string filename, string outputFilename)
        {
            var fsInputFile = new FileStream(filename, FileMode.Open);

            byte[] salt = new byte[SaltSize];
            // Reading the 32-byte prefix moves the file position, so the CryptoStream starts at
            // the ciphertext.
            fsInputFile.Read(salt, 0, salt.Length);

            var aes = CryptographyHelper.GetAesCryptoService(config.EncryptionKey, config.IV);

            using (var cs = new CryptoStream(fsInputFile, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (var fsOutputFile = new FileStream(outputFilename, FileMode.Create))
            {

                int bytesRead;
                byte[] buff = new byte[FileBufferSize];
                // Read returns 0 once the ciphertext is used up and the padding has been stripped
                // from the last block.
                while ((bytesRead = cs.Read(buff, 0, buff.Length)) > 0)
                {
                    fsOutputFile.Write(buff, 0, bytesRead);
                }

                fsOutputFile.Close();
                cs.Close();
            }
        }


    }
}
