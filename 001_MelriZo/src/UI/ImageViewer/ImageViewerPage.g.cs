namespace MelriZo.UI.ImageViewer {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ImageViewerPage : Xamarin.Forms.ContentPage {
        
        public ImageViewerPage() {
            this.InitializeComponent();
        }
        
        protected override void OnDisappearing() {
            (this.BindingContext as ImageViewerPageViewModel).DeleteDecryptedFile();
            base.OnDisappearing();
        }
    }
}
