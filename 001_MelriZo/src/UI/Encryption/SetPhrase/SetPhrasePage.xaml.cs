using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace -- Namespace must be like this for XAML files
namespace MelriZo.UI.Encryption.SetPhrase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPhrasePage : ContentPage
    {
        #region  Constructor, Initialization

        /// <summary>
        /// Page for creating the device encryption passcode; validation, strength and Next are
        /// bound to SetPhrasePageViewModel.
        /// </summary>
        public SetPhrasePage()
        {
            // Must run first: loads the compiled XAML and creates the entries and labels.
            InitializeComponent();
        }

        #endregion
    }
}
