/*
 * Holds an RSA private key and public key as two strings.
 */
namespace MelriZo.Models.Dtos
{
    public class UserEncryptionFixRsaPrivateKey
    {
        public string RsaPrivateKey { get; set; }
        public string RsaPublicKey { get; set; }
    }
}
