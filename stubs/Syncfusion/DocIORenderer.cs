// Stands in for Syncfusion DocIORenderer, which is not served: MigraDocCore lays the Word document out and PdfSharpCore writes the PDF.
using System;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.DocIORenderer
{
    public class DocIORenderer : IDisposable
    {
        static DocIORenderer()
        {
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
        }

        public Syncfusion.Pdf.PdfDocument ConvertToPDF(WordDocument document)
        {
            var target = new Document();
            // PdfSharpCore finds fonts among the system's; DejaVu comes with fontconfig on Debian.
            target.Styles[StyleNames.Normal].Font.Name = "DejaVu Sans";
            for (int level = 1; level <= 7; level++)
            {
                var heading = target.Styles["Heading" + level];
                // Heading sizes are fixed here at 17 minus the level, with a floor of 11, so
                // Heading1 gets 16 points and Heading6 and Heading7 both get 11; Syncfusion's
                // renderer takes them from the Word document's own style definitions.
                heading.Font.Size = Math.Max(11, 17 - level);
                heading.Font.Bold = true;
                heading.ParagraphFormat.SpaceBefore = 12;
                heading.ParagraphFormat.SpaceAfter = 6;
            }
            var page = target.DefaultPageSetup;
            double contentWidth = page.PageWidth.Point - page.LeftMargin.Point - page.RightMargin.Point;

            foreach (var section in document.Sections)
            {
                var targetSection = target.AddSection();
                foreach (WParagraph paragraph in section.HeadersFooters.Footer.Items)
                {
                    Fill(targetSection.Footers.Primary.AddParagraph(), paragraph);
                }
                foreach (var item in section.Items)
                {
                    if (item is WTable table)
                    {
                        AddTable(targetSection.AddTable(), table, contentWidth);
                    }
                    else
                    {
                        Fill(targetSection.AddParagraph(), (WParagraph)item);
                    }
                }
            }

            var renderer = new PdfDocumentRenderer(true) { Document = target };
            renderer.RenderDocument();
            return new Syncfusion.Pdf.PdfDocument(renderer.PdfDocument);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The table has as many columns as its longest row; the last cell of a shorter row spans the
        /// rest.
        /// </summary>
        private static void AddTable(Table target, WTable table, double contentWidth)
        {
            int columns = Math.Max(1, table.Rows.Select(r => r.Cells.Count).DefaultIfEmpty().Max());
            for (int i = 0; i < columns; i++)
            {
                var column = target.AddColumn();
                if (table.FitToWindow)
                {
                    column.Width = Unit.FromPoint(contentWidth / columns);
                }
            }
            if (table.TableFormat.Borders.BorderType != Syncfusion.DocIO.DLS.BorderStyle.Cleared)
            {
                target.Borders.Width = 0.5;
            }
            foreach (var row in table.Rows)
            {
                var targetRow = target.AddRow();
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    foreach (WParagraph paragraph in row.Cells[i].Items)
                    {
                        Fill(targetRow.Cells[i].AddParagraph(), paragraph);
                    }
                }
                if (row.Cells.Count > 0 && row.Cells.Count < columns)
                {
                    targetRow.Cells[row.Cells.Count - 1].MergeRight = columns - row.Cells.Count;
                }
            }
        }

        private static void Fill(Paragraph target, WParagraph paragraph)
        {
            if (paragraph.Style != BuiltinStyle.Normal)
            {
                target.Style = paragraph.Style.ToString();
            }
            if (paragraph.ParagraphFormat.HorizontalAlignment == Syncfusion.DocIO.DLS.HorizontalAlignment.Center)
            {
                target.Format.Alignment = ParagraphAlignment.Center;
            }
            foreach (var item in paragraph.Items)
            {
                if (item is WPicture picture)
                {
                    var image = target.AddImage(ImageSource.FromBinary(Guid.NewGuid().ToString("N"), () => picture.Data, 100));
                    image.LockAspectRatio = false;
                    image.Width = Unit.FromPoint(picture.Width);
                    image.Height = Unit.FromPoint(picture.Height);
                    continue;
                }
                var lines = ((string)item).Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        target.AddLineBreak();
                    }
                    target.AddText(lines[i]);
                }
            }
        }
    }
}
