/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFieldEntryView : ContentView
    {
        #region Constructors

        public EditFieldEntryView()
        {
            // Builds the children declared in XAML; without this call the view renders nothing.
            InitializeComponent();
        }

        #endregion
    }
}
