/*
 * Defines the AutoMapper maps from Places search results and sponsor license bundles to their
 * sponsor view models; the container loads this profile into its single MapperConfiguration.
 */
using AutoMapper;
using BelbeLor.Core.Data.Models;
using MelriZo.UI.Sponsors.Edit;
using MelriZo.UI.Sponsors.Find;

namespace MelriZo
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<PlacesSearchResults, SponsorSearchResultsViewModel>();
            CreateMap<SponsorLicenseBundle, SponsorLicenseBundleViewModel>();
        }
    }
}
