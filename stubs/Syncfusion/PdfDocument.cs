// Stands in for Syncfusion.Pdf's PdfDocument, which is not served: it holds a PDF that PdfSharpCore has rendered.
using System.IO;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        private readonly PdfSharpCore.Pdf.PdfDocument document;

        internal PdfDocument(PdfSharpCore.Pdf.PdfDocument document)
        {
            this.document = document;
        }

        public void Save(Stream stream)
        {
            document.Save(stream, false);
        }

        public void Close()
        {
            document.Close();
        }
    }
}
