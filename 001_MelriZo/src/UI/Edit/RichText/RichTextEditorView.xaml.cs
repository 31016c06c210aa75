/*
 * Code-behind for the rich text field. Both the editor's text-changed and format-changed events
 * copy its current HTML into the bound view model's Value.
 */
using MelriZo.Resx;
using Syncfusion.XForms.RichTextEditor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.RichText
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RichTextEditorView : ContentView
    {
        public RichTextEditorViewModel ViewModel => BindingContext as RichTextEditorViewModel;

        public RichTextEditorView()
        {
            InitializeComponent();
        }

        private void SfRichTextEditor_OnTextChanged(object sender, Syncfusion.XForms.RichTextEditor.TextChangedEventArgs e)
        {
            ViewModel.Value = RichTextEditor.HtmlText;
        }

        /// <summary>
        /// Formatting-only edits such as bold also change the HTML, so they are saved too.
        /// </summary>
        private void RichTextEditor_OnFormatChanged(object sender, FormatChangedEventArgs e)
        {
            ViewModel.Value = RichTextEditor.HtmlText;
        }
    }
}
