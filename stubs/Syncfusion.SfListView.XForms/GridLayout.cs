// Stands in for Syncfusion's SfListView GridLayout, which is not served: keeps the number of columns.
namespace Syncfusion.ListView.XForms
{
    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }
}
