/*
 * Groups role names and purchasable product identifiers as string constants.
 */
namespace MelriZo.Models
{
    public class DataConstants
    {
        public const string SuperAdminRole = "super-admin";
        public const string SponsorAdminRole = "sponsor-admin";
        public const string SponsorUserRole = "sponsor-user";
        public const string ManageSponsorsRole = "manage-sponsors";

        /// <summary>
        /// Product ids for a lifetime purchase and for one-year and one-month subscriptions.
        /// </summary>
        public const string LifeTimeProductId = "belrato.lifetime";
        public const string Subscription1YearProductId = "belrato.1year";
        public const string Subscription1MonthProductId = "belrato.1month";

    }
}
