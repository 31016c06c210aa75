/*
 * Provides AES in CBC mode with ISO 10126 padding, using two byte layouts. The key-based pair
 * takes a Base64 key and IV, puts saltSize random bytes ahead of the ciphertext and skips them
 * again when decrypting. The passcode methods derive a 32-byte key from the passcode and a fresh
 * salt. They store that salt and a 4-byte iteration count ahead of the ciphertext, so decryption
 * can rebuild the same key. Both sides must pass the same IV and saltSize.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelbeLor.Core.Cryptography
{
    public static class CryptographyHelper
    {
        public static string Encrypt(byte[] dataToEncryptBytes, string key, string iv, int saltSize)
        {
            byte[] salt = GenerateRandomBytes(saltSize);

            using (var aes = GetAesCryptoService(key, iv))
            using (var memoryStream = new MemoryStream())
            {

                memoryStream.Write(salt, 0, salt.Length);
                var cs = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(dataToEncryptBytes, 0, dataToEncryptBytes.Length);
                // FlushFinalBlock writes the last padded block. For example, 20 plaintext bytes
                // become 32 ciphertext bytes, which makes 64 bytes in all after a 32-byte salt.
                cs.FlushFinalBlock();

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// The Base64 output holds the salt, then iterationCount as 4 BitConverter bytes, then the
        /// ciphertext. With saltSize 32, the ciphertext starts at byte 36.
        /// </summary>
        public static string EncryptWithKeyPasscode(string passcode, string iv, byte[] dataToEncrypt, int saltSize, int iterationCount = 5000)
        {
            byte[] salt = GenerateRandomBytes(saltSize);

            var aes = GetAesCryptoServiceWithKeyIteration(passcode, iv, iterationCount, salt);

            using (var memoryStream = new MemoryStream())
            {
                memoryStream.Write(salt, 0, salt.Length);
                // BitConverter uses the machine's byte order, and DecryptWithPasscode reads the
                // count back the same way, so both ends must share that order.
                memoryStream.Write(BitConverter.GetBytes(iterationCount), 0, 4);
                
                var cs = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(dataToEncrypt, 0, dataToEncrypt.Length);
                cs.FlushFinalBlock();

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }


        /// <summary>
        /// Reverses EncryptWithKeyPasscode by reading the salt and iteration count from the prefix
        /// to rebuild the derived key. With a wrong passcode or IV, FlushFinalBlock may throw or
        /// the method may return meaningless bytes.
        /// </summary>
        private static byte[] DecryptWithPasscode(string passcode, string iv, byte[] encryptedData, int saltSize)
        {

            byte[] salt = new byte[saltSize];
            Buffer.BlockCopy(encryptedData, 0, salt, 0, saltSize);

            var iterationCount = BitConverter.ToInt32(encryptedData, saltSize);

            var aes = GetAesCryptoServiceWithKeyIteration(passcode, iv, iterationCount, salt);

            using (MemoryStream ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    var offset = saltSize + 4;  // add iterations count number length 4
                    cs.Write(encryptedData, offset, encryptedData.Length - offset);
                    cs.FlushFinalBlock();

                    return ms.ToArray();
                }
            }
        }


        public static string DecryptKeyWithPasscode(string passcode, string iv, byte[] encryptedData, int saltSize)
        {
            var result = DecryptWithPasscode(passcode, iv, encryptedData, saltSize);
            // Returns the decrypted bytes as Base64, which keeps binary content intact.
            return Convert.ToBase64String(result);
        }

        public static string DecryptTextWithPasscode(string passcode, string iv, byte[] encryptedData, int saltSize)
        {
            var result = DecryptWithPasscode(passcode, iv, encryptedData, saltSize);
            return Encoding.UTF8.GetString(result);
        }


        public static string Decrypt(byte[] dataToDecryptBytes, string key, string iv, int saltSize)
        {
            using (var aes = GetAesCryptoService(key, iv))
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(dataToDecryptBytes, saltSize, dataToDecryptBytes.Length - saltSize);
                        cs.FlushFinalBlock();
                    }
                }
                catch (CryptographicException)
                {
                    // If decrypting after the prefix fails, the method decrypts the whole buffer
                    // instead, so input stored without a prefix still decodes. A failure here goes
                    // to the caller.
                    using (var msAll = new MemoryStream())
                    using (var csAll = new CryptoStream(msAll, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        csAll.Write(dataToDecryptBytes, 0, dataToDecryptBytes.Length);
                        csAll.FlushFinalBlock();
                        return Encoding.UTF8.GetString(msAll.ToArray());
                    }
                }

                var result = ms.ToArray();
                return Encoding.UTF8.GetString(result);
            }
        }

        public static AesManaged GetAesCryptoService(string key, string iv)
        {
            // The key must decode to 16, 24 or 32 bytes and the IV to 16 bytes, otherwise the
            // setters throw.
            return new AesManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.ISO10126,
                Key = Convert.FromBase64String(key),
                IV = Convert.FromBase64String(iv)
            };
        }

        public static byte[] GenerateRandomBytes(int size)
        {
            var buff = new byte[size];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buff);
                return buff;
            }
        }

        /// <summary>
        /// Returns random bytes as Base64 text, not digits. For example, 32 bytes give a
        /// 44-character string.
        /// </summary>
        public static string GenerateRandomNumber(int size)
        {
            var buf = GenerateRandomBytes(size);
            return Convert.ToBase64String(buf);
        }

        private static AesManaged GetAesCryptoServiceWithKeyIteration(string passcode, string iv, int iterationCount, byte[] salt)
        {
            // Runs PBKDF2 over the passcode and salt. The 32 bytes it takes give an AES-256 key,
            // and the same passcode, salt and count give the same key.
            var keyDerivation = new Rfc2898DeriveBytes(passcode, salt, iterationCount);

            var bIv = Convert.FromBase64String(iv);
            return new AesManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.ISO10126,
                Key = keyDerivation.GetBytes(32),
                IV = bIv
            };
        }


    }
}
