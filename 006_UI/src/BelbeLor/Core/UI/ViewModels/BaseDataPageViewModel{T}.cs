/*
 * Adds a typed options value to the data page: LoadPage is overridden to forward LoadDataOptions
 * to the typed overload, so subclasses set LoadDataOptions before the page appears and implement
 * only LoadPage(T).
 */
using System.Threading.Tasks;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// A base data view model with a generic data load parameters
    /// </summary>
    public abstract class BaseDataPageViewModel<T> : BaseDataPageViewModel
    {
        private readonly IDialogService dialogService;

        public T LoadDataOptions { get; set; }

        protected BaseDataPageViewModel(IDialogService dialogService) : base(dialogService)
        {
            this.dialogService = dialogService;
        }

        protected override async Task LoadPage()
        {
            // This nested ExecuteAsync catches the typed load's errors itself, replaces the retry
            // command with one that reruns only this load, and its finally clears the busy state.
            await ExecuteAsync(async () => await LoadPage(LoadDataOptions),
                    IsBusyControlOverride ? null : "Loading data...");
        }

        protected abstract Task LoadPage(T options);
    }
}
