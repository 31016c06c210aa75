/*
 * Carries a user's symmetric data key and IV plus an RSA key pair, each as a string.
 */
namespace MelriZo.Models.Dtos
{
    public class UserEncryptionData
    {
        public string SymmetricDataKey { get; set; }
        public string SymmetricDataIV { get; set; }
        public string RsaPrivateKey { get; set; }
        public string RsaPublicKey { get; set; }
    }
}
