// Stands in for Rg.Plugins.Popup's PopupPage, which is not served: a page shown over the others through PopupNavigation, with the animation it plays.
using Rg.Plugins.Popup.Animations.Base;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(FadeBackgroundAnimation), typeof(PopupPage), null);

        public PopupPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
        }

        public FadeBackgroundAnimation Animation
        {
            get => (FadeBackgroundAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}
