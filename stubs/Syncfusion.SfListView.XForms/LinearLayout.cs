// Stands in for Syncfusion's SfListView LinearLayout, which is not served: scrolls its list to a row.
namespace Syncfusion.ListView.XForms
{
    public class LinearLayout : LayoutBase
    {
        public void ScrollToRowIndex(int rowIndex, bool animated)
        {
            ListView?.ScrollToRow(rowIndex, animated);
        }
    }
}
