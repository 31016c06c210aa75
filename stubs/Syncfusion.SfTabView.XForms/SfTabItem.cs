// Stands in for Syncfusion's SfTabItem, which is not served: a tab's content and header image.
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfTabItem), null);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
