/*
 * Code-behind for a password field: one tap handler toggles masking of PasswordEntry and swaps the
 * eye icon to match, while another copies the entry's text to the clipboard.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFieldPasswordView : ContentView
    {
        public EditFieldPasswordView()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizerPassword_OnTapped(object sender, EventArgs e)
        {
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            // This is read after the flip, so the plain eye shows while the text is masked and the
            // slashed eye shows while it is visible.
            if (PasswordEntry.IsPassword)
            {
                PasswordIcon.Source = IconFontSetup.GetFontImageSource("fas-eye", Color.FromHex("#777"));
            }
            else
            {
                PasswordIcon.Source = IconFontSetup.GetFontImageSource("fas-eye-slash", Color.FromHex("#777"));
            }
        }

        private async void TapGestureRecognizerClipboard_OnTapped(object sender, EventArgs e)
        {
            // Null, empty or whitespace-only text is skipped, but other text is copied untrimmed,
            // so " ab " keeps its spaces.
            if (!string.IsNullOrEmpty(PasswordEntry.Text?.Trim()))
            {
                await Clipboard.SetTextAsync(PasswordEntry.Text);
            }
        }
    }
}
