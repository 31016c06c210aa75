/*
 * Loads the compiled XAML layout, then hides the undo, redo, save, print, more-options, bookmark
 * and annotation items on the SfPdfViewer toolbar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentItemView : ContentView
    {
        public AttachmentItemView()
        {
            // This must run first, because it creates the XAML-named SfPdfViewer element that the
            // toolbar calls below use.
            InitializeComponent();

            SfPdfViewer.Toolbar.SetToolbarItemVisibility("undo", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("redo", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("save", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("print", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("more-options", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("bookmark", false);
            SfPdfViewer.Toolbar.SetToolbarItemVisibility("annotation", false);
        }
    }
}
