/*
 * Hosts the video viewer and, when the page leaves the screen, has its view model delete the
 * decrypted copy of the video.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.VideoViewer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoViewerPage : ContentPage
    {
        public VideoViewerPage() => InitializeComponent();

        protected override void OnDisappearing()
        {
            (BindingContext as VideoViewerPageViewModel).DeleteDecryptedFile();
            base.OnDisappearing();
        }
    }
}
