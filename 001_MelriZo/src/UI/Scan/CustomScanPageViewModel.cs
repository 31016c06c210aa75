/*
 * Backs the scan page. ProcessScan pops one page off the navigation stack and then passes the
 * scanned text to the Parameter callback, which the opener supplies through
 * IPageViewModel<Action<string>>.
 */
using System;
using System.Threading.Tasks;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Scan
{
    public class CustomScanPageViewModel : BaseViewModel,
                                           IPageViewModel<Action<string>>
    {
        readonly INavigationService navigationService;

        public CustomScanPageViewModel(INavigationService navigationService,
                                       IDialogService dialogService)
        {
            this.navigationService = navigationService;

            this.DialogService = dialogService;
            this.BackCommand = navigationService.BackCommand;
        }

        public IDialogService DialogService { get; }

        public Command BackCommand { get; }

        public async Task ProcessScan(string scannedText)
        {
            // ContinueWith runs after the pop finishes, whether or not the pop faulted; if no
            // Parameter was set, the scanned text is dropped.
            await navigationService.Pop(1).ContinueWith(result =>
            {
                this.Parameter?.Invoke(scannedText);
            });
        }

        public Action<string> Parameter { get; set; }
    }
}
