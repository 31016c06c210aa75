/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileEditView : ContentView
    {
        public UserProfileEditView()
        {
            // Creates the XAML-declared elements, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
