/*
 * String payload for saving encryption data: the symmetric key, a recovery key and IV, an RSA key
 * pair, a recovery question, and current and previous pass code verification values.
 */
namespace MelriZo.Models.Dtos
{
    public class UserEncryptionDataSave
    {
        public string SymmetricDataKey { get; set; }
        public string SymmetricDataRecoveryKey { get; set; }
        public string SymmetricDataIV { get; set; }
        public string RsaPrivateKey { get; set; }
        public string RsaPublicKey { get; set; }
        public string RecoveryQuestion { get; set; }
        public string SecurityPassCodeVerification { get; set; }
        public string PreviousSecurityPassCodeVerification { get; set; }
    }
}
