/*
 * Supplies a compiled XAML page and a view model with two commands: back navigation borrowed from
 * the injected navigation service, and a share action that opens the platform share sheet with
 * fixed text.
 */
using MelriZo.Services.Interfaces;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace MelriZo.UI.Registration.AppStore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStorePage : ContentPage
    {
        public AppStorePage ()
		{
			InitializeComponent ();
		}
	}

    public class AppStorePageViewModel : IPageViewModel
    {
        public AppStorePageViewModel(INavigationService navigationService)
        {
            BackCommand = navigationService.BackCommand;
            // Command wraps an async lambda, so Execute returns before the share sheet closes; the
            // shared title and text are constants, not built from any input.
            ShareAppDownloadCommand = new Command(async () =>await Share.RequestAsync(new ShareTextRequest
            {
                Text = "Please download the EZ Estate application using this link. https://download.example/app",
                Title = "EZ Estate App"
            }));
        }

        public ICommand BackCommand { get; }
        public ICommand ShareAppDownloadCommand { get; }
    }
}
