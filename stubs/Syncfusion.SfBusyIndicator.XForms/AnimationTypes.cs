// Stands in for Syncfusion's SfBusyIndicator animation types, which are not served.
namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        ECG
    }
}
