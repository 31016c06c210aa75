// Stands in for Syncfusion's SfListView orientation, which is not served.
namespace Syncfusion.ListView.XForms
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }
}
