// Stands in for Rg.Plugins.Popup's FadeBackgroundAnimation, which is not served: fades the popup page's background in and out.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class FadeBackgroundAnimation
    {
        private Color backgroundColor;

        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; }

        public Easing EasingOut { get; set; }

        public virtual void Preparing(View content, PopupPage page)
        {
            backgroundColor = page.BackgroundColor;
            page.BackgroundColor = backgroundColor.MultiplyAlpha(0);
        }

        public virtual void Disposing(View content, PopupPage page)
        {
            page.BackgroundColor = backgroundColor;
        }

        public virtual Task Appearing(View content, PopupPage page)
        {
            return Fade(page, 0, 1, DurationIn, EasingIn);
        }

        public virtual Task Disappearing(View content, PopupPage page)
        {
            backgroundColor = page.BackgroundColor;
            return Fade(page, 1, 0, DurationOut, EasingOut);
        }

        protected int GetTopOffset(View content, Page page)
        {
            // Far enough down for content centred on the page to start or end just below it.
            return (int)(content.Height + page.Height) / 2;
        }

        private Task Fade(PopupPage page, double from, double to, uint length, Easing easing)
        {
            var done = new TaskCompletionSource<bool>();
            var color = backgroundColor;
            page.Animate("FadeBackground", v => page.BackgroundColor = color.MultiplyAlpha(v), from, to,
                length: length, easing: easing, finished: (v, cancelled) => done.TrySetResult(cancelled));
            return done.Task;
        }
    }
}
