/*
 * Xamarin.Forms content page with no logic of its own; its layout comes from the paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.CodeDom.Compiler;

namespace MelriZo.UI.Encryption.ResetRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetRecoveryPage : ContentPage
    {
        public ResetRecoveryPage()
        {
            // Builds the XAML-declared controls; without this call the page renders empty.
            InitializeComponent();
        }
    }
}
