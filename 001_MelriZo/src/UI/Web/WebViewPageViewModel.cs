/*
 * Supplies the web view page with a back command taken from the navigation service and a bindable
 * title.
 */
using MelriZo.Services.Interfaces;
using Xamarin.Forms;

namespace MelriZo.UI.Web
{
    public class WebViewPageViewModel : BasePageViewModel<string>
    {
        private string title;

        public WebViewPageViewModel(INavigationService navigationService)
        {
            BackCommand = navigationService.BackCommand;
        }

        public Command BackCommand { get; }

        public string Title
        {
            get => title;
            set
            {
                // Skips the notification when the title is unchanged, so setting the same value
                // triggers no UI update.
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
    }
}
