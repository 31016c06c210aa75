// Stands in for Syncfusion's SfPdfViewer page view modes, which are not served.
namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        PageByPage
    }
}
