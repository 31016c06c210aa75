/*
 * Carries one sponsor license bundle record for display: its quantity, a comment, who added and
 * last modified it with their emails, two timestamps, and a readable local form of the
 * modification time.
 */
using System;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Sponsors.Edit
{
    public class SponsorLicenseBundleViewModel : BaseViewModel
    {
        public string Id { get; set; }
        public long AddedDateTime { get; set; }
        public long ModifiedDateTime { get; set; }
        public int Quantity { get; set; }
        public string AddedByUser { get; set; }
        public string AddedByUserEmail { get; set; }
        public string ModifiedByUser { get; set; }
        public string ModifiedByUserEmail { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Treats ModifiedDateTime as Unix seconds, shifts it to the device's local time zone, and
        /// joins the culture's short date and short time with a space.
        /// </summary>
        public string ModifiedDateTimeDevice => $"{DateTimeOffset.FromUnixTimeSeconds(ModifiedDateTime).LocalDateTime.ToShortDateString()} {DateTimeOffset.FromUnixTimeSeconds(ModifiedDateTime).LocalDateTime.ToShortTimeString()}";
    }
}
