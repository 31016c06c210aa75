/*
 * Shows a PDF viewer with a trimmed-down toolbar and prints the document when a tap gesture fires,
 * reporting any print failure to App Center.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.PdfViewer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : ContentPage
    {
        public PdfViewerPage()
        {
            InitializeComponent();

            // This runs after InitializeComponent, which creates SfPdfViewer. The built-in print
            // entry is hidden too, so printing is reached only through the tap handler below.
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("undo", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("redo", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("save", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("print", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("more-options", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("bookmark", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("annotation", false);
        }

        private void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            try
            {
                SfPdfViewer.Print();
            }
            catch (System.Exception ex)
            {
                // The error is recorded and swallowed, so a failed print leaves the page open.
                Crashes.TrackError(ex);
            }
        }
    }
}
