/*
 * Extends the data page with a save-and-close flow. DoneCommand calls Done, which wraps
 * DoneSaveData in ExecuteSaveData; DoneSaveData then runs Validate, the subclass's SaveData and
 * finally a navigation pop. Every property notification marks the model dirty, and a private
 * counter lets the page close after repeated failed saves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Xamarin.Forms;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// Base page view for editing
    /// </summary>
    public abstract class BaseEditPageViewModel<T> : BaseDataPageViewModel<T>
    {
        private readonly IDialogService dialogService;
        private readonly INavigationServiceCore navigationService;

        private List<string> validationErrors;
        private int saveRetryCount;

        public bool IsDirty { get; set; }

        protected BaseEditPageViewModel(IDialogService dialogService,
                                    INavigationServiceCore navigationService) : base(dialogService)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.DoneCommand = new Command(async () => await this.Done(true));
        }

        protected override void OnPropertyChanged(string propertyName = "")
        {
            // BaseViewModel raises its busy and error notifications through this override too, so
            // running any ExecuteAsync also sets IsDirty; nothing here clears it.
            IsDirty = true;

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Command for saving and closing a page.
        /// </summary>
        public ICommand DoneCommand { get; protected set; }

        /// <summary>
        /// Process for finishing or saving the data
        /// </summary>
        protected async Task Done(bool closePage)
        {
            await ExecuteSaveData(async () => await DoneSaveData(closePage));
        }

        private async Task DoneSaveData(bool closePage)
        {
            // The inner call passes SaveDataError, so an unexpected exception during validation,
            // saving or closing shows that text instead of the generic message.
            await ExecuteAsync(async () => 
            {
                this.validationErrors = new List<string>();

                if (this.Validate())
                {
                    var saveSuccess = await this.SaveData();

                    // Counts consecutive failed saves; a successful save resets it to zero, and a
                    // failed Validate leaves it unchanged.
                    this.saveRetryCount = saveSuccess ? 0 : (this.saveRetryCount + 1);

                    // A failing save still closes the page once three failures in a row are
                    // reached: false, false, false gives counts 1, 2 and 3, and the third closes
                    // the page and resets the count. With closePage false, failures keep raising
                    // the count.
                    if ((saveSuccess || this.saveRetryCount >= 3) && closePage)
                    {
                        this.saveRetryCount = 0;
                        await ClosePage();
                    }
                }
            },
            "Saving data...", true, CoreUIResources.SaveDataError);
        }

        /// <summary>
        /// Close the current page
        /// </summary>
        protected virtual async Task ClosePage(bool toRoot = false)
        {
            if (toRoot)
            {
                await navigationService.PopToRoot();
            }
            else
            {
                await navigationService.Pop();
            }
        }

        protected abstract Task<bool> SaveData();

        /// <summary>
        /// Final validation before continuing with operation.
        /// </summary>
        protected virtual bool Validate()
        {
            return true;
        }
    }
}
