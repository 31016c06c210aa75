/*
 * Shows a sign-in page that starts bound to an initial view model, asks it for the real sign-in
 * view model, rebinds the page to that result and then tells it the view has loaded.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Signin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SigninPage : ContentPage
    {
        public SigninPage()
        {
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against it.
            BindingContext = new SigninPageInitialViewModel
            {
                LoginCommand = new Command(async () => await OnLoad()),
            };

            InitializeComponent();

            ViewLoadedToggle.IsToggled = true;
        }

        private SigninPageInitialViewModel ViewModel => BindingContext as SigninPageInitialViewModel;

        private async void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            // The load runs on the main thread because it replaces the BindingContext.
            await Device.InvokeOnMainThreadAsync(async () => await OnLoad());
        }

        private async Task OnLoad()
        {
            var vm = await ViewModel.LoadSignInViewModel();

            // A null result leaves the initial view model bound.
            if (vm != null)
            {
                // The page is rebound before ViewLoaded is awaited.
                BindingContext = vm;
                await vm.ViewLoaded();
            }
        }
    }
}
