/*
 * Page view model for one category, which it receives as the page parameter. Setting the parameter
 * publishes the category's title. Each appearance broadcasts the category and rebuilds the nested
 * tiles for it, and only the first appearance auto-plays its audio help. Disappearing stops any
 * audio.
 */
using System.Threading.Tasks;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Tiles
{
    public class TilesPageViewModel : BasePageViewModel<ICategory>, IPageEventsViewModel
    {
        private readonly IAudioHelpService audioHelpService;
        /// <summary>
        /// Set on the first appearance and never cleared, so returning to the page does not replay
        /// the audio help.
        /// </summary>
        private bool alreadyLoaded;

        public TilesPageViewModel(ICategoriesService categoriesService, INavigationService navigationService, IAudioHelpService audioHelpService,
            IRecordsService recordsService, IDialogService dialogService, IUserDataService userDataService, IAppAnalyticsService appAnalyticsService)
        {
            this.audioHelpService = audioHelpService;
            Tiles = new TilesFlexViewModel(categoriesService, navigationService, recordsService, dialogService, userDataService, appAnalyticsService);
            BackCommand = navigationService.BackCommand;
        }

        public string Title { get; private set; }

        public TilesFlexViewModel Tiles { get; }
        public Command BackCommand { get; }

        protected override void OnParameterSet()
        {
            Title = Parameter.Title;

            OnPropertyChanged(nameof(Title));
        }

        public async Task PageAppearing()
        {
            if (!alreadyLoaded)
            {
                alreadyLoaded = true;
                audioHelpService.AutoPlayCategory(Parameter.Id);
            }

            // Sent on every appearance, so subscribers hear about the category again after
            // navigating back here.
            MessagingCenter.Send(Parameter, "category-changed");
            await ExecuteAsync(async () =>
            {
                Tiles.Initialize(Parameter);
                // Initialize is synchronous; awaiting a completed task only gives the async
                // delegate something to await.
                await Task.CompletedTask;
            }, "Loading category...");
        }

        public async Task PageDisappearing()
        {
            audioHelpService.Stop(false);
            await Task.CompletedTask;
        }
    }
}
