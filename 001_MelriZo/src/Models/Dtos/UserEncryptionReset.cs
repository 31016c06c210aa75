/*
 * Carries a symmetric data key, a pass code verification value and a symmetric data key signature,
 * all as strings.
 */
namespace MelriZo.Models.Dtos
{
    public class UserEncryptionReset
    {
        public string SymmetricDataKey { get; set; }
        public string SecurityPassCodeVerification { get; set; }
        public string SymmetricDataKeySignature { get; set; }
    }
}
