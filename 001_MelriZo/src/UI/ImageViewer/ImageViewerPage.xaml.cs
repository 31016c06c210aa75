/*
 * Hosts the image view and deletes its decrypted copy when the page disappears.
 */
namespace MelriZo.UI.ImageViewer {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewerPage : ContentPage {
        
        public ImageViewerPage() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// A binding context of another type makes the cast null and throws.
        /// </summary>
        protected override void OnDisappearing() {
            (this.BindingContext as ImageViewerPageViewModel).DeleteDecryptedFile();
            base.OnDisappearing();
        }
    }
}
