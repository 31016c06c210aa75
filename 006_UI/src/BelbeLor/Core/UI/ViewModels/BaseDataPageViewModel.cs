/*
 * Ties the page lifecycle to data loading. PageAppearing runs the subclass's LoadPage inside
 * BaseViewModel.ExecuteAsync, so busy text, errors and retry are handled in one place.
 * ExecuteSaveData does the same for a save delegate, using saving text.
 */
using System.Threading.Tasks;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// A base data view model without any parameters
    /// </summary>
    public abstract class BaseDataPageViewModel : BaseViewModel, IPageEventsViewModel
    {
        private readonly IDialogService dialogService;

        /// <summary>
        /// When true, a null busy message is passed, which BaseViewModel turns into an empty one
        /// with IsBusy false, so loading runs with no busy indicator.
        /// </summary>
        public bool IsBusyControlOverride { get; set; }

        protected BaseDataPageViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public async Task PageAppearing()
        {
            var busyMessage = IsBusyControlOverride ? null : "Loading data...";
            await ExecuteAsync(async () => await LoadPage(),
                busyMessage);
        }

        public virtual async Task PageDisappearing()
        {
            await Task.CompletedTask;
        }

        protected async Task ExecuteSaveData(System.Func<Task> saveFunc)
        {
            await ExecuteAsync(async () => await saveFunc(),
                    "Saving data...");
        }

        protected abstract Task LoadPage();
    }
}
