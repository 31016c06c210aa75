using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Encryption.Reset
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasscodePage : ContentPage
    {
        /// <summary>
        /// Binding context is set from XAML by ViewModelBehavior, not here.
        /// </summary>
        public ResetPasscodePage()
        {
            // Must run first; it builds the XAML-declared controls and bindings.
            InitializeComponent();
        }
    }
}
