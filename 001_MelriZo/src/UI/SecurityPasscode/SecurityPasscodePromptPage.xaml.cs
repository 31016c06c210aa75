/*
 * A popup passcode prompt that focuses its entry when shown and shakes sideways whenever its view
 * model reports a failed attempt.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.SecurityPasscode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurityPasscodePromptPage : PopupPage
    {
        public SecurityPasscodePromptPage()
        {
            InitializeComponent();

            // Only messages sent by a SecurityPasscodePromptPageViewModel under this exact key
            // reach the handler.
            MessagingCenter.Subscribe<SecurityPasscodePromptPageViewModel>
            (
                this,
                "security-passcode-attempt-failed",
                async (vm) => {
                    // Each leg lasts 50 ms, so six awaited legs give a 300 ms shake whose swing
                    // shrinks from 15 to 10 to 5 units.
                    uint length = 50;
                    await this.TranslateTo(-15, 0, length);
                    await this.TranslateTo(15, 0, length);
                    await this.TranslateTo(-10, 0, length);
                    await this.TranslateTo(10, 0, length);
                    await this.TranslateTo(-5, 0, length);
                    await this.TranslateTo(5, 0, length);
                }
            );
        }
        
        private void SecurityPasscodePromptPage_OnAppearing(object sender, EventArgs e)
        {
            // Focus moves to the passcode entry each time the page appears.
            this.PasscodeEntry.Focus();
        }
    }
}
