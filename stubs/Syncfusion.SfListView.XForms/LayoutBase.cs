// Stands in for the base of Syncfusion's SfListView layouts, which is not served: the list it lays out.
namespace Syncfusion.ListView.XForms
{
    public abstract class LayoutBase
    {
        internal SfListView ListView { get; set; }
    }
}
