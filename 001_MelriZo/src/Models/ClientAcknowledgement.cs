namespace MelriZo.Models
{
    /// <summary>
    /// The versions of the privacy policy, disclaimer and terms that the user has accepted.
    /// </summary>
    public class ClientAcknowledgement
    {
        public ClientAcknowledgement(int privacyVersion, int disclaimerVersion, int termsVersion)
        {
            PrivacyVersion = privacyVersion;
            DisclaimerVersion = disclaimerVersion;
            TermsVersion = termsVersion;
        }

        public int PrivacyVersion { get; set; }
        public int DisclaimerVersion { get; set; }
        public int TermsVersion { get; set; }
    }
}
