/*
 * Supplies the Base64-encoded AES key and IV that CryptographyService uses.
 */
namespace BelbeLor.Core.Cryptography
{
    public interface ICryptographyConfig
    {
        string IV { get; }
        string EncryptionKey { get; }
    }
}
