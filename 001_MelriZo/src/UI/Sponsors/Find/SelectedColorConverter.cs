using System;
using Xamarin.Forms;

namespace MelriZo.UI.Sponsors.Find
{
    /// <summary>
    /// Maps a result's selected flag to its background colour. A null or non-bool value gets the
    /// not-selected colour.
    /// </summary>
    public class SelectedColorConverter : IValueConverter
    {
        readonly Color selectedColor = Color.FromHex("#DDE6F5");
        readonly Color notSelectedColor = Color.Transparent;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool isSelected)
            {
                return isSelected ? selectedColor : notSelectedColor;
            }
            return notSelectedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way only. Nothing is converted back.
            return null;
        }
    }
}
