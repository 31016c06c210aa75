/*
 * Full user profile extending UserBasic with role name constants, identities, subscription flags
 * and features, and a registered agent or sponsor. It also holds subscription expiry data and
 * disclaimer, privacy and terms version numbers. IsTrial and the two subscription-name properties
 * read the SubscriptionType flags separately for the insured and heirs sides.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelbeLor.Core.Data.Models.Users
{
    public class UserFull : UserBasic
    {
        public const string I4UAdminRole = "i4u-admin";

        public const string SuperAdmin = "super-admin";

        public const string SponsorAdminRole = "sponsor-admin";

        public const string SponsorUserRole = "sponsor-user";

        public const string ManageSponsorsRole = "i4u-manage-sponsors";

        public const string H4UManageSponsorsRole = "manage-sponsors";

        public string Picture { get; set; }

        public IList<IdentityConnection> Identities { get; set; }

        public SubscriptionType SubscriptionType { get; set; }

        public string AuthProvider { get; set; }

        public SubscriptionFeatures Features { get; set; }

        public Agent RegisteredAgent { get; set; }

        public Sponsor RegisteredSponsor { get; set; }

        public string[] Roles { get; set; }

        public int SubscriptionDaysRemaining { get; set; }

        public long SubscriptionExpirationDate { get; set; }

        public int DisclaimerVersion { get; set; }

        public int PrivacyVersion { get; set; }

        public int TermsVersion { get; set; }

        /// <summary>
        /// True when either trial bit is set, even alongside a paid bit, so InsuredTrial|InsuredPro
        /// (5) still counts as a trial.
        /// </summary>
        public bool IsTrial => (SubscriptionType & SubscriptionType.InsuredTrial) == SubscriptionType.InsuredTrial ||
                               (SubscriptionType & SubscriptionType.HeirsTrial) == SubscriptionType.HeirsTrial;

        public string InsuredSubscriptionName
        {
            get
            {
                // The insured side checks Basic, then Pro, then VIP, so InsuredBasic|BelbeLorVip
                // (72) gives Basic, unlike Insured4UUserAppData.SubscriptionName, which checks VIP
                // first.
                if ((SubscriptionType & SubscriptionType.InsuredBasic) == SubscriptionType.InsuredBasic)
                {
                    return "Basic";
                }

                if ((SubscriptionType & SubscriptionType.InsuredPro) == SubscriptionType.InsuredPro)
                {
                    return "Pro";
                }

                if ((SubscriptionType & SubscriptionType.BelbeLorVip) == SubscriptionType.BelbeLorVip)
                {
                    return "VIP";
                }

                // Heirs-only flags also fall through to Trial here, for example HeirsPro (16).
                return "Trial";
            }
        }

        public string HeirsSubscriptionName
        {
            get
            {
                // The heirs side checks HeirsBasic (32), then HeirsPro (16), then VIP; insured
                // flags alone give Trial.
                if ((SubscriptionType & SubscriptionType.HeirsBasic) == SubscriptionType.HeirsBasic)
                {
                    return "Basic";
                }

                if ((SubscriptionType & SubscriptionType.HeirsPro) == SubscriptionType.HeirsPro)
                {
                    return "Pro";
                }

                if ((SubscriptionType & SubscriptionType.BelbeLorVip) == SubscriptionType.BelbeLorVip)
                {
                    return "VIP";
                }

                return "Trial";
            }
        }
    }
}
