// Stands in for Syncfusion's SfPdfViewer, which is not served: it holds the PDF stream it is given; printing finds no printer, as on a phone without one.
using System;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null);

        public static readonly BindableProperty BookmarkNavigationEnabledProperty =
            BindableProperty.Create(nameof(BookmarkNavigationEnabled), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty PageViewModeProperty =
            BindableProperty.Create(nameof(PageViewMode), typeof(PageViewMode), typeof(SfPdfViewer), PageViewMode.PageByPage);

        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public bool BookmarkNavigationEnabled
        {
            get => (bool)GetValue(BookmarkNavigationEnabledProperty);
            set => SetValue(BookmarkNavigationEnabledProperty, value);
        }

        public PageViewMode PageViewMode
        {
            get => (PageViewMode)GetValue(PageViewModeProperty);
            set => SetValue(PageViewModeProperty, value);
        }

        public ToolbarSettings Toolbar { get; } = new ToolbarSettings();

        public void Print()
        {
            if (InputFileStream == null)
            {
                throw new InvalidOperationException("No document is loaded.");
            }

            // Once a document is loaded this stub always throws here, unlike Syncfusion's viewer,
            // which hands the document to the platform's print service.
            throw new NotSupportedException("No printer is available on this device.");
        }
    }
}
