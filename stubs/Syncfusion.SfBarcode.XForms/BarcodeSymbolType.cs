// Stands in for Syncfusion's SfBarcode symbologies, which are not served.
namespace Syncfusion.SfBarcode.XForms
{
    public enum BarcodeSymbolType
    {
        QRCode
    }
}
