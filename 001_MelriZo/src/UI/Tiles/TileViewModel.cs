/*
 * Backs one category tile by exposing the category's title, embedded image and record count, and
 * by opening the right page when the tile is tapped. The constructor copies the starting count and
 * subscribes to "CountChanged" messages, so Count and HasForms stay current. OpenCommand shows a
 * preview-expired dialog unless IsAppEnabled is set. Otherwise OnOpen picks a child tile page, an
 * edit page for a single-form category, or a list page.
 */
namespace MelriZo.UI.Tiles
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using MelriZo.Models.Dtos;
    using MelriZo.Models.Enums;
    using MelriZo.Models.Interfaces;
    using MelriZo.Resx;
    using MelriZo.Services.Interfaces;
    using MelriZo.UI.Edit;
    using MelriZo.UI.List;
    using System.Linq;
    using Xamarin.Forms;
    using BelbeLor.Core.UI.ViewModels;
    using BelbeLor.Core.UI.Interfaces;

    public class TileViewModel : BaseViewModel
    {
        private readonly INavigationService navigationService;

        private readonly ICategory category;

        private readonly IRecordsService recordsService;

        private readonly IAppAnalyticsService appAnalyticsService;

        public int Count { get; private set; }

        public bool HasForms => this.Count > 0;

        public CategoryId Id => this.category.Id;

        /// <summary>
        /// The path is built from the category's Image value, so a matching jpg must be embedded
        /// under MelriZo.Resx.Categories in the executing assembly.
        /// </summary>
        public ImageSource Image => ImageSource.FromResource($"MelriZo.Resx.Categories.{category.Image}.jpg", Assembly.GetExecutingAssembly());

        public string Title => this.category.Title;

        public Command OpenCommand { get; }

        public bool IsAppEnabled { get; set; }

        public TileViewModel(INavigationService navigationService, ICategory category, IRecordsService recordsService, IDialogService dialogService, IAppAnalyticsService appAnalyticsService)
        {
            this.Count = category.Count;
            this.navigationService = navigationService;
            this.category = category;
            this.recordsService = recordsService;
            this.appAnalyticsService = appAnalyticsService;

            // Messages from any ICategoriesService reach every tile, so CountChanged has to filter
            // by Id.
            MessagingCenter.Subscribe<ICategoriesService, ICategory>(this, "CountChanged", this.CountChanged);

            OpenCommand = new Command(async () =>
            {
                if (IsAppEnabled)
                {
                    await this.OnOpen();
                }
                else
                {
                    await dialogService.ShowMessage(AppResources.PreviewExpiredMessage, AppResources.PreviewExpiredTitle);
                }

            });
        }

        void CountChanged(ICategoriesService s, ICategory c)
        {
            // Ignores other categories and unchanged counts. HasForms is also raised because it is
            // derived from Count.
            if (c.Id == Id && Count != c.Count)
            {
                Count = c.Count;
                OnPropertyChanged(nameof(Count));
                OnPropertyChanged(nameof(HasForms));
            }
        }

        async Task OnOpen()
        {
            if (this.category.HasChildren && this.category.ShowChildrenList)
            {
                appAnalyticsService.LogEvent("select_form_category", "Name", category.Title);
                this.navigationService.Navigate<TilesPageViewModel, ICategory>(this.category, true);
            }
            else if (this.category.IsSingleForm)
            {
                // Materialized once so both SingleOrDefault calls below read the same records
                // without re-enumerating.
                var records = (await this.recordsService.GetRecordsAsync(this.category)).ToArray();

                // Expects at most one record, since SingleOrDefault throws when there are two or
                // more.
                appAnalyticsService.LogEvent(records.SingleOrDefault() == null ? "add_form" : "edit_form", "Name", category.Title);

                // Reuses the existing record or creates one. Navigation is skipped if creation
                // returns null.
                Record record = records.SingleOrDefault() ?? this.recordsService.CreateRecord(this.category);
                if (record != null)
                {
                    this.navigationService.Navigate<EditPageViewModel, Record>(record, true);
                }
            }
            else
            {
                this.navigationService.Navigate<ListPageViewModel, ICategory>(this.category, true);
            }
        }
    }
}
