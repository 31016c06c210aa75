/*
 * Sponsor model whose ids start with sponsor-. It holds place, contact and photo details, license
 * count and admin limits, subscription length, app sharing fields, an active flag, and its license
 * bundles.
 */
using System.Collections.Generic;

namespace BelbeLor.Core.Data.Models
{
    public class Sponsor : ModelBase
    {
        public Sponsor() : base("sponsor-")
        {
        }

        public string GooglePlaceId { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string CompanyPhotoReference { get; set; }

        public string PhotoFileName { get; set; }

        public int LicenseCount { get; set; }

        public int MaxNumberOfAdmins { get; set; }

        public bool AllowUnlimitedLicense { get; set; }

        public int LicenseSubscriptionLength { get; set; }

        public string AppSharedContact { get; set; }

        public string AppShareUrl { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// The constructor leaves this null, unlike Location.Rooms, so check it before iterating.
        /// </summary>
        public List<SponsorLicenseBundle> LicenseBundles { get; set; } 
    }
}
