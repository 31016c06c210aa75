// Stands in for Syncfusion DocIO, which is not served: a Word document model of sections, paragraphs, tables and pictures kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Syncfusion.DocIO.DLS
{
    public enum HorizontalAlignment
    {
        Left,
        Center
    }

    public enum AutoFitType
    {
        FitToWindow
    }

    public enum BorderStyle
    {
        Single,
        Cleared
    }

    public enum BuiltinStyle
    {
        Normal,
        Heading1,
        Heading2,
        Heading3,
        Heading4,
        Heading5,
        Heading6,
        Heading7
    }

    public class WordDocument : IDisposable
    {
        internal List<WSection> Sections { get; } = new List<WSection>();

        public IWSection LastSection => Sections.Count == 0 ? null : Sections[Sections.Count - 1];

        /// <summary>
        /// Gives an empty document its one section.
        /// </summary>
        public void EnsureMinimal()
        {
            if (Sections.Count == 0)
            {
                Sections.Add(new WSection());
            }
        }

        public void Dispose()
        {
            Sections.Clear();
        }
    }

    /// <summary>
    /// Paragraphs, and in a section's body also tables, in document order.
    /// </summary>
    public class WTextBody
    {
        internal List<object> Items { get; } = new List<object>();

        public IWParagraph AddParagraph()
        {
            var paragraph = new WParagraph();
            Items.Add(paragraph);
            return paragraph;
        }
    }

    public interface IWSection
    {
        WHeadersFooters HeadersFooters { get; }

        IWParagraph AddParagraph();

        IWTable AddTable();
    }

    public class WSection : WTextBody, IWSection
    {
        public WHeadersFooters HeadersFooters { get; } = new WHeadersFooters();

        public IWTable AddTable()
        {
            var table = new WTable();
            Items.Add(table);
            return table;
        }
    }

    public class WHeadersFooters
    {
        public WTextBody Footer { get; } = new WTextBody();
    }

    public class WParagraphFormat
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
    }

    public interface IWParagraph
    {
        WParagraphFormat ParagraphFormat { get; }

        IWPicture AppendPicture(Stream imageStream);

        void AppendText(string text);

        void AppendHTML(string html);

        void ApplyStyle(BuiltinStyle style);
    }

    public class WParagraph : IWParagraph
    {
        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();

        internal BuiltinStyle Style { get; private set; }

        /// <summary>
        /// Runs of text (a '\n' is a line break) and pictures.
        /// </summary>
        internal List<object> Items { get; } = new List<object>();

        public IWPicture AppendPicture(Stream imageStream)
        {
            var data = new MemoryStream();
            imageStream.CopyTo(data);
            var picture = new WPicture(data.ToArray());
            Items.Add(picture);
            return picture;
        }

        public void AppendText(string text)
        {
            Items.Add(text ?? string.Empty);
        }

        /// <summary>
        /// Appends the text of the markup: head, style and script content is dropped, a br and the end
        /// of a block element break the line, and entities are decoded.
        /// </summary>
        public void AppendHTML(string html)
        {
            var text = Regex.Replace(html, @"<(head|style|script)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|li|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            Items.Add(text.TrimEnd('\n'));
        }

        public void ApplyStyle(BuiltinStyle style)
        {
            Style = style;
        }
    }

    public interface IWPicture
    {
        float Width { get; set; }

        float Height { get; set; }
    }

    public class WPicture : IWPicture
    {
        internal WPicture(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }

        /// <summary>
        /// Size on the page in points.
        /// </summary>
        public float Width { get; set; }

        public float Height { get; set; }
    }

    public class WBorders
    {
        public BorderStyle BorderType { get; set; }
    }

    public class WTableFormat
    {
        public WBorders Borders { get; } = new WBorders();
    }

    public interface IWTable
    {
        WTableFormat TableFormat { get; }

        bool ApplyStyleForFirstColumn { get; set; }

        bool ApplyStyleForHeaderRow { get; set; }

        WTableRow AddRow();

        WTableRow AddRow(bool isCopyFormat, bool autoPopulateCells);

        void AutoFit(AutoFitType autoFitType);
    }

    public class WTable : IWTable
    {
        internal List<WTableRow> Rows { get; } = new List<WTableRow>();

        internal bool FitToWindow { get; private set; }

        public WTableFormat TableFormat { get; } = new WTableFormat();

        /// <summary>
        /// Whether a table style's first-column and header-row formatting applies; the tables here
        /// carry no table style.
        /// </summary>
        public bool ApplyStyleForFirstColumn { get; set; } = true;

        public bool ApplyStyleForHeaderRow { get; set; } = true;

        public WTableRow AddRow()
        {
            return AddRow(true, true);
        }

        /// <summary>
        /// With autoPopulateCells the new row gets as many empty cells as the last row has. Rows carry
        /// no format, so there is none to copy.
        /// </summary>
        public WTableRow AddRow(bool isCopyFormat, bool autoPopulateCells)
        {
            var row = new WTableRow();
            if (autoPopulateCells && Rows.Count > 0)
            {
                for (int i = 0; i < Rows[Rows.Count - 1].Cells.Count; i++)
                {
                    row.AddCell();
                }
            }
            Rows.Add(row);
            return row;
        }

        public void AutoFit(AutoFitType autoFitType)
        {
            FitToWindow = autoFitType == AutoFitType.FitToWindow;
        }
    }

    public class WTableRow
    {
        internal List<WTableCell> Cells { get; } = new List<WTableCell>();

        public WTableCell AddCell()
        {
            var cell = new WTableCell();
            Cells.Add(cell);
            return cell;
        }
    }

    public class WTableCell : WTextBody
    {
    }
}
