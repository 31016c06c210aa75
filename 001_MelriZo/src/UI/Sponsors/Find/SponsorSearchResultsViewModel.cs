using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Sponsors.Find
{
    /// <summary>
    /// One place found by the sponsor search, filled by AutoMapper from PlacesSearchResults.
    /// </summary>
    public class SponsorSearchResultsViewModel : BaseViewModel
    {
        private bool isSelected;

        public string Id { get; set; }
        public string Name { get; set; }
        public string Vicinity { get; set; }
        public bool IsRegistered { get; set; }
        public string PhotoReference { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Rating { get; set; }

        /// <summary>
        /// The result template colours its top bar by this flag; for a place it is whether the
        /// place is already a registered sponsor.
        /// </summary>
        public bool IsI4UAgent => IsRegistered;

        /// <summary>
        /// Set when the place's pin is selected on the map.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
