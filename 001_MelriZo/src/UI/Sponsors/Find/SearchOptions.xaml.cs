/*
 * Supplies a compiled search options view and a binding converter that maps a photo reference to
 * an image: a bundled placeholder when the reference is missing, otherwise a photos endpoint URL
 * on the configured API host.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.Extensions;

namespace MelriZo.UI.Sponsors.Find
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchOptions : ContentView
    {
        public SearchOptions()
        {
            InitializeComponent();
        }
    }

    public class SearchResultsImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty, or a value whose ToString is empty all get the placeholder.
            if (string.IsNullOrEmpty(value?.ToString()))
            {
                return ImageSource.FromResource("MelriZo.Resx.no_photo.png");
            }
            else
            {
                var photoReference = value.ToString();
                var uriBuilder = new UriBuilder(BelbeLor.Core.Services.EnvironmentServiceCore.CurrentConfig.ApiUrl);
                uriBuilder.AppendToPath("/api/places/photos");
                // Size is fixed; reference abc gives height=400&width=400&reference=abc.
                uriBuilder.Query = $"height={400}&width={400}&reference={photoReference}";
                // Returns the URL as a string, whereas the placeholder branch returns an
                // ImageSource.
                return uriBuilder.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: converting back yields null.
            return null;
        }
    }
}
