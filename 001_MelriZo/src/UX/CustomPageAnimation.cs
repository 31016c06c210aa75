using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MelriZo.UX
{
    /// <summary>
    /// Popup animation that fades the background and slides the content in from its top offset and
    /// back out to it, 300 ms each way.
    /// </summary>
    public class CustomPageAnimation : FadeBackgroundAnimation
    {
        private double defaultTranslationY;

        public CustomPageAnimation()
        {
            DurationIn = DurationOut = 300;
            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);

            page.IsVisible = false; // To prevent flickering caused by delay of the layout controls preparation

            if (content == null) return; // If you use the 'Rg.Plugins.Popup.Controls.PopupPageRenderer' to wrap your popup view from Android/iOS, it will be null

            // Stored so that Appearing returns the content to its resting position and Disposing
            // can restore it.
            this.defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);

            page.IsVisible = true;

            if (content == null) return; // If you use the 'Rg.Plugins.Popup.Controls.PopupPageRenderer' to wrap your popup view from Android/iOS, it will be null

            content.TranslationY = this.defaultTranslationY; // If you use a single instance
        }

        public override async Task Appearing(View content, PopupPage page)
        {
            var anims = new List<Task>(); // Animation collection

            anims.Add(base.Appearing(content, page)); // Base animation TaskCollection.Add(Rg.Plugins.Popup.Animations.Base.FadeBackgroundAnimation)

            if (content != null) // If you use the 'Rg.Plugins.Popup.Controls.PopupPageRenderer' to wrap your popup view from Android/iOS, it will be null
            {
                // The content starts at the offset and animates back to the remembered resting Y.
                var topOffset = this.GetTopOffset(content, page);
                content.TranslationY = topOffset;
                anims.Add(content.TranslateTo(content.TranslationX, this.defaultTranslationY, this.DurationIn, this.EasingIn)); // Opening animation    
            }

            // Made visible only after the content has been moved to its start offset.
            page.IsVisible = true; // To prevent flickering caused by delay of the layout controls preparation

            await Task.WhenAll(anims);
        }

        public override async Task Disappearing(View content, PopupPage page)
        {
            var anims = new List<Task>(); // Animation collection

            anims.Add(base.Disappearing(content, page)); // Base animation TaskCollection.Add(Rg.Plugins.Popup.Animations.Base.FadeBackgroundAnimation)

            if (content != null) // If you use the 'Rg.Plugins.Popup.Controls.PopupPageRenderer' to wrap your popup view from Android/iOS, it will be null
            {
                // The current position is captured before closing, so the next appearance returns
                // to it.
                this.defaultTranslationY = content.TranslationY;
                var topOffset = this.GetTopOffset(content, page);
                anims.Add(content.TranslateTo(content.TranslationX, topOffset, this.DurationOut, this.EasingOut)); // Closing animation
            }

            await Task.WhenAll(anims);
        }
    }
}
