// Stands in for Syncfusion's SfTabView header display modes, which are not served.
namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode
    {
        Image
    }
}
