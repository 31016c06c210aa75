// Stands in for the XAML namespace of Rg.Plugins.Popup, which is not served: http://rotorgames.com names its popup pages.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
