/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML and compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFieldEditorView : ContentView
    {
        public EditFieldEditorView()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
