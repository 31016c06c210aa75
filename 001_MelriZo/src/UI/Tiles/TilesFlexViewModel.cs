/*
 * Builds the tiles for a category and keeps each tile's app-enabled flag in step with its own. The
 * constructor reads the current user's feature flag once. Initialize then asks the categories
 * service for the category's children, wraps each kept one in a TileViewModel that shares these
 * services, and announces the new Tiles. Later changes to IsAppEnabled are pushed to every
 * existing tile.
 */
using System.Collections.Generic;
using System.Linq;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Tiles
{
    public class TilesFlexViewModel : BaseViewModel
    {
        private readonly ICategoriesService categoriesService;
        private readonly INavigationService navigationService;
        private readonly IRecordsService recordsService;
        private readonly IDialogService dialogService;
        private readonly IAppAnalyticsService appAnalyticsService;
        private bool isAppEnabled = false;

        public TilesFlexViewModel(ICategoriesService categoriesService, INavigationService navigationService,
            IRecordsService recordsService, IDialogService dialogService, IUserDataService userDataService,
            IAppAnalyticsService appAnalyticsService)
        {
            this.categoriesService = categoriesService;
            this.navigationService = navigationService;
            this.recordsService = recordsService;
            this.dialogService = dialogService;
            this.appAnalyticsService = appAnalyticsService;

            // Runs through the setter while Tiles is still null, so only the field is set. A false
            // flag equals the starting value and raises nothing.
            IsAppEnabled = userDataService.CurrentUser.Features.AppEnabled;
        }

        public IEnumerable<TileViewModel> Tiles { get; set; }

        public void Initialize(ICategory category = null)
        {
            // Deprecated categories are kept only while Count is above zero: a deprecated one with
            // Count 0 is dropped, one with Count 3 stays.
            Tiles = categoriesService.GetCategories(category)
                .Where(c => !c.IsDeprecated || c.IsDeprecated && c.Count > 0)
                .Select(c => new TileViewModel(navigationService, c, recordsService, dialogService, appAnalyticsService) {IsAppEnabled = IsAppEnabled})
                .ToArray();
            OnPropertyChanged(nameof(Tiles));
        }

        public bool IsAppEnabled
        {
            get => isAppEnabled;
            set
            {
                // Equal values return early, so neither the tiles nor any listener are touched.
                if (!value.Equals(isAppEnabled))
                {
                    isAppEnabled = value;

                    if (Tiles != null)
                    {
                        foreach (var tile in Tiles)
                        {
                            tile.IsAppEnabled = value;
                        }
                    }

                    OnPropertyChanged(nameof(IsAppEnabled));
                }
            }
        }
    }
}
