/*
 * Groups a recovery symmetric data key, a recovery question and an RSA private key.
 */
namespace MelriZo.Models.Dtos
{
    public class UserEncryptionRecoveryData
    {
        public string RecoverySymmetricDataKey { get; set; }
        public string RecoveryQuestion { get; set; }
        public string RsaPrivateKey { get; set; }
    }
}
