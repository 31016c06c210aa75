// Stands in for Syncfusion's SfBarcode, which is not served: a view that keeps the text it encodes and how.
using Xamarin.Forms;

namespace Syncfusion.SfBarcode.XForms
{
    /// <summary>
    /// This stub draws no barcode; Syncfusion's SfBarcode renders Text in the chosen symbology.
    /// </summary>
    public class SfBarcode : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfBarcode), null);

        public static readonly BindableProperty SymbologyProperty =
            BindableProperty.Create(nameof(Symbology), typeof(BarcodeSymbolType), typeof(SfBarcode), BarcodeSymbolType.QRCode);

        public static readonly BindableProperty ShowTextProperty =
            BindableProperty.Create(nameof(ShowText), typeof(bool), typeof(SfBarcode), true);

        public static readonly BindableProperty SymbologySettingsProperty =
            BindableProperty.Create(nameof(SymbologySettings), typeof(QRBarcodeSettings), typeof(SfBarcode), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public BarcodeSymbolType Symbology
        {
            get => (BarcodeSymbolType)GetValue(SymbologyProperty);
            set => SetValue(SymbologyProperty, value);
        }

        public bool ShowText
        {
            get => (bool)GetValue(ShowTextProperty);
            set => SetValue(ShowTextProperty, value);
        }

        public QRBarcodeSettings SymbologySettings
        {
            get => (QRBarcodeSettings)GetValue(SymbologySettingsProperty);
            set => SetValue(SymbologySettingsProperty, value);
        }
    }
}
