// Stands in for Syncfusion's QR code settings of SfBarcode, which are not served: the width of a module.
namespace Syncfusion.SfBarcode.XForms
{
    public class QRBarcodeSettings
    {
        public float XDimension { get; set; }
    }
}
