/*
 * Holds per-environment settings such as endpoints, sign-in identifiers, a push app id and the
 * current legal document versions.
 */
using System;

namespace BelbeLor.Core
{
    public class EnvironmentConfig
    {
        public string ApiUrl { get; set; }

        public string MyUrl { get; set; }

        public string Environment { get; set; }

        /// <summary>
        /// The comparison ignores case, so "PROD" or "Prod" both count as production. Any other
        /// value is treated as non-production.
        /// </summary>
        public bool IsProduction => Environment.ToLower() == "prod";

        public string FallbackMapsLocation { get; set; }

        public string Auth0Domain { get; set; }

        public string Auth0ClientId { get; set; }

        public string BearTokenAudience { get; set; }

        public string OneSignalAppId { get; set; }

        public int DisclaimerVersion { get; set; }

        public int PrivacyVersion { get; set; }

        public int TermsVersion { get; set; }

        public string IdentityUrl { get; set; }
    }
}
