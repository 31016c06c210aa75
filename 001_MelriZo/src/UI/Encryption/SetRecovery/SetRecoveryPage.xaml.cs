/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Encryption.SetRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetRecoveryPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in XAML.
        /// </summary>
        public SetRecoveryPage() => this.InitializeComponent();
    }
}
