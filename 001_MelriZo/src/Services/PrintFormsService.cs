using MelriZo.Models;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Resx;
using MelriZo.Services.Interfaces;
using Newtonsoft.Json;
using SkiaSharp;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Interfaces;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;

namespace MelriZo.Services
{
    /// <summary>
    /// Builds a Word document from records and renders it to a PDF stream. Document state lives in
    /// fields, so one Print call must finish before the next one starts.
    /// </summary>
    public class PrintFormsService : IPrintFormsService
    {
        private readonly ICategoriesService categoriesService;
        private readonly IRecordsService recordsService;
        private readonly ICryptoFileStorage fileStorage;
        private readonly ICryptographyService cryptographyService;
        /// <summary>
        /// Recreated on every Print call and disposed in RenderPdfStream once the PDF has been
        /// produced.
        /// </summary>
        private WordDocument currentDocument;
        private IWSection currentSection;
        /// <summary>
        /// Titles of categories entered but not yet written as headings. They are printed only when
        /// a category actually has records, so empty branches leave no headings behind.
        /// </summary>
        private Stack<string> headers;
        /// <summary>
        /// Nesting level of the category being printed. Unlike headers, it is not cleared when
        /// headings are written, so PrintHeaders can work out the level of titles still pending.
        /// </summary>
        private int currentHeaderDepth;
        private ICategory currentCategory;
        private bool picturesIncluded;
        private bool passwordsIncluded;
        private bool pdfFilesIncluded;

        public PrintFormsService(ICategoriesService categoriesService, IRecordsService recordsService, ICryptoFileStorage fileStorage, ICryptographyService cryptographyService)
        {
            this.categoriesService = categoriesService;
            this.recordsService = recordsService;
            this.fileStorage = fileStorage;
            this.cryptographyService = cryptographyService;

            // Keeps track of the category the user is currently in, so Print knows where to start.
            // A null value means the top level.
            MessagingCenter.Subscribe<ICategory>(this, "category-changed", currentCategory =>
            {
                this.currentCategory = currentCategory;
            });

            MessagingCenter.Subscribe<string>(this, "category-cleared", sender =>
            {
                this.currentCategory = null;
            });
        }

        public async Task<Stream> Print(bool includePictures, bool includePasswords, bool includePdfFiles)
        {
            picturesIncluded = includePictures;
            passwordsIncluded = includePasswords;
            pdfFilesIncluded = includePdfFiles;
            CreateDocument();
            
            // With no current category, or a category that has children, the listed categories are
            // walked. Only a leaf category is printed directly.
            if (this.currentCategory?.HasChildren ?? true)
            {
                var categories = categoriesService.GetCategories(currentCategory);
                foreach (var cat in categories)
                {
                    // Categories with a count of zero are skipped, so no empty headings are
                    // printed for them.
                    if (cat.Count > 0)
                    {
                        await PrintCategory(cat);
                    }
                }
            }
            else
            {
                await PrintCategory(currentCategory);
            }

            return RenderPdfStream();
        }

        /// <summary>
        /// Prints a single record under the given title. The title is pushed at depth 1, so it
        /// comes out as Heading 1.
        /// </summary>
        public async Task<Stream> Print(Record formRecord, string title)
        {
            // override app security settings for incl pictures, passwords
            // and keep pdf file attachments (forced for this print request)
            picturesIncluded = true;
            passwordsIncluded = true;
            pdfFilesIncluded = true;

            CreateDocument();
            headers.Push(title);
            currentHeaderDepth++;
            PrintHeaders();
            currentHeaderDepth--;
            await PrintFormRecord(formRecord);
            
            return RenderPdfStream();
        }

        private async Task PrintFormRecord(Record formRecord)
        {
            AddFormFields(formRecord);
            await AddFormPictures(formRecord);
        }

        private MemoryStream RenderPdfStream()
        {
            // Instantiate the DocIO Renderer
            DocIORenderer wordRenderer = new DocIORenderer();

            //Convert the Word document to PDF
            PdfDocument pdfDocument = wordRenderer.ConvertToPDF(currentDocument);

            // The PDF has already been produced, so the renderer and the Word document can be
            // released before saving.
            wordRenderer.Dispose();
            currentDocument.Dispose();

            //Save the document
            var stream = new MemoryStream();
            pdfDocument.Save(stream);
            // The stream is rewound so the caller reads the PDF from the beginning.
            stream.Position = 0;

            //Close the document
            pdfDocument.Close();

            return stream;
        }

        private void CreateDocument()
        {
            currentDocument = new WordDocument();

            // fill in blank one with just normal set of styles
            currentDocument.EnsureMinimal();

            // A new document from EnsureMinimal has a single section. All content and the footer
            // logo go into it.
            currentSection = currentDocument.LastSection;

            IWParagraph paragraph = currentSection.HeadersFooters.Footer.AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            // Throws if the embedded logo resource is missing, because a null stream is passed
            // straight in.
            IWPicture picture = paragraph.AppendPicture(Assembly.GetExecutingAssembly().GetManifestResourceStream("MelriZo.Resx.logo.png"));
            picture.Width = 60;
            picture.Height = 35;

            headers = new Stack<string>();
        }

        /// <summary>
        /// Recurses depth-first. Every push of a title and increment of depth has a matching pop
        /// and decrement, so headers and depth stay balanced after each category.
        /// </summary>
        private async Task PrintCategory(ICategory category)
        {
            headers.Push(category.Title);
            currentHeaderDepth++;
            if (category.HasChildren)
            {
                foreach (var cat in category.Children)
                {
                    await PrintCategory(cat);
                }
            }
            else
            {
                await PrintForms(category);
            }
            // PrintHeaders may already have cleared the stack, so it is checked before popping.
            if (headers.Count > 0)
            {
                headers.Pop();
            }
            currentHeaderDepth--;
        }

        private async Task PrintForms(ICategory category)
        {
            // get the list of forms
            IEnumerable<Record> forms = await recordsService.GetRecordsAsync(category);
            // Avoids enumerating the query twice. Headings are written only if at least one record
            // exists.
            Record[] formsArray = forms as Record[] ?? forms.ToArray();
            if (formsArray.Any())
            {
                PrintHeaders();

                foreach (var form in formsArray)
                {
                    await PrintFormRecord(form);

                    // add space between pages
                    currentSection.AddParagraph();
                }
            }
        }

        /// <summary>
        /// Writes the record's fields as a table with a label column and a value column. No table
        /// is added when no field has a value to show.
        /// </summary>
        private void AddFormFields(Record form)
        {
            IWTable catsTable = null;
            WTableRow currentRow = null;
            foreach (var field in form.Fields)
            {
                // are we skipping this field because it has no value to show?
                if (string.IsNullOrEmpty(field.Value?.Trim())) continue;

                // are we skipping this type of field because of options selected?
                if (field.Type == FieldType.Attachments) continue;  // we handle this separetely in AddFormPictures()
                if (field.Type == FieldType.Password && !passwordsIncluded) continue;

                // OK... let's make a table to put this all in (all form fields are inside a table)
                if (catsTable == null)
                {
                    catsTable = currentSection.AddTable();
                }

                // construct basic field title text
                var enumName = Enum.GetName(typeof(FieldNameId), field.FieldNameId);
                var labelText = FieldResources.ResourceManager.GetString(enumName ?? "");
                // The custom title replaces the resource label, even if the custom title is empty.
                // An empty label makes the value go into the first cell.
                if (!field.IsDefault)
                {
                    // we're using the custom field name instead of default
                    labelText = field.CustomFieldTitle;
                }

                bool printField = true;
                string fieldText = field.Value;
                if (field.Type == FieldType.YesNo)
                {
                    // A YesNo value is stored as JSON. Invalid JSON throws here and stops the
                    // whole print.
                    UI.Edit.YesNo.YesNoFieldDataModel data = JsonConvert.DeserializeObject<UI.Edit.YesNo.YesNoFieldDataModel>(field.Value);

                    // we only add "yes" fields to the print form...
                    printField = data.IsYes;
                    fieldText = data.SubFieldText;
                }

                if (printField)
                {
                    // -----------------------------------------------------
                    // TABLE TIME - ADD AN ACTUAL ROW
                    // this seems redundant, but it's what make columns behave properly on iOS for some reason
                    currentRow = currentRow == null 
                        ? catsTable.AddRow() 
                        : catsTable.AddRow(true, false);

                    // add the field label in first column
                    WTableCell cell = currentRow.AddCell();
                    if (!string.IsNullOrEmpty(labelText))
                    {
                        cell.AddParagraph().AppendText(labelText);

                        // put the value in the second column if there's a label
                        cell = currentRow.AddCell();
                    }

                    // is this an HTML field?
                    if (field.IsHtml)
                    {
                        var stringToConvert = IgnoreVoidElementsInHTML(fieldText);
                        cell.AddParagraph().AppendHTML(stringToConvert);
                    }
                    else
                    {
                        // add the field value
                        cell.AddParagraph().AppendText(fieldText);
                    }
                }
            }
            // Formatting is applied only after all rows exist, so autofit can see every cell.
            if (catsTable != null)
            {
                // autofit the table to the page width
                catsTable.AutoFit(AutoFitType.FitToWindow);

                catsTable.ApplyStyleForFirstColumn = false;
                catsTable.ApplyStyleForHeaderRow = false;

                // remove table borders cause they're a bit redundant in this context and they look ugly
                catsTable.TableFormat.Borders.BorderType = BorderStyle.Cleared;
            }
        }

        /// <summary>
        /// Removes the wrapper that AppendHTML cannot parse and makes line breaks self-closing, so
        /// the markup parses as XHTML.
        /// </summary>
        string IgnoreVoidElementsInHTML(string inputString)
        {
            // quill puts in an XML declaration with non-self-closing <br> tags... which will eventually breaks the document export
            // this is a lazy hack... but should be robust enough for our usage
            inputString = inputString.Replace(
                "<meta http-equiv=\"Content-Type\" content=\"application/xhtml+xml; charset=utf-8\">",
                "");
            inputString = inputString.Replace(
                "<br>",
                "<br/>");           // SELF CLOSING <br/> ONLY!!!
            // Newlines are removed, so whitespace between tags does not end up as text.
            inputString = inputString.Replace(
                "\n", "");
            inputString = inputString.Replace(
                "\r", "");
            inputString = inputString.Replace(
                "<title></title>",
                "");
            // This literal matches only when it is preceded by a BOM.
            inputString = inputString.Replace(
                "\ufeff" +
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">",
                "");
            return inputString;
        }

        /// <summary>
        /// Images are the only attachments added. Each file is decrypted to a separate path first,
        /// and skipped if no decrypted file appears.
        /// </summary>
        private async Task AddFormPictures(Record form)
        {
            if (picturesIncluded)
            {
                // SingleOrDefault throws if a record has more than one Attachments field.
                var field = form.Fields.SingleOrDefault(fld => fld.Type == FieldType.Attachments);
                if (field != null && !string.IsNullOrEmpty(field.Value))
                {
                    List<UI.Edit.Attachments.AttachmentItem> attachments = JsonConvert.DeserializeObject<List<UI.Edit.Attachments.AttachmentItem>>(field.Value);

                    foreach (var attachment in attachments)
                    {
                        if (attachment.Type == UI.Edit.Attachments.AttachmentItemType.Image)
                        {
                            // images only for now
                            var filePath = fileStorage.GetAttachmentFilePath(attachment.Filename);
                            var newFilePath = fileStorage.GetDecryptedFilename(filePath);
                            cryptographyService.DecryptFile(filePath, newFilePath);

                            if (File.Exists(newFilePath))
                            {
                                FileStream fileStream = File.OpenRead(newFilePath);
                                MemoryStream imageMemoryStream = new MemoryStream();
                                await fileStream.CopyToAsync(imageMemoryStream);
                                fileStream.Dispose();
                                File.Delete(newFilePath);

                                AddImageToSection(currentSection, imageMemoryStream);
                            }
                        }
                    }
                }
            }
        }

        private void PrintHeaders()
        {
            // The outermost pending title gets level 1 + depth - pending count. For example, depth
            // 3 with 2 pending titles gives Heading 2 and then Heading 3.
            int headerTitleStyle = 1;     // "Heading 1" style (see enum)

            // adjust for depth
            headerTitleStyle += currentHeaderDepth - headers.Count;

            // A Stack enumerates from the top, so Reverse prints the outermost title first.
            foreach (var item in headers.Reverse())
            {
                IWParagraph subheaderPara = currentSection.AddParagraph();
                subheaderPara.AppendText(item);
                subheaderPara.ApplyStyle(HeaderStyle(headerTitleStyle));

                headerTitleStyle++;   // next depth
            }
            headers.Clear();
        }

        /// <summary>
        /// Levels beyond 7, and levels of zero or less, fall back to Normal.
        /// </summary>
        BuiltinStyle HeaderStyle(int depth)
        {
            switch (depth)
            {
                case 1:
                    return BuiltinStyle.Heading1;
                case 2:
                    return BuiltinStyle.Heading2;
                case 3:
                    return BuiltinStyle.Heading3;
                case 4:
                    return BuiltinStyle.Heading4;
                case 5:
                    return BuiltinStyle.Heading5;
                case 6:
                    return BuiltinStyle.Heading6;
                case 7:
                    return BuiltinStyle.Heading7;
                default:
                    return BuiltinStyle.Normal;
            }
        }

        private void AddImageToSection(IWSection section, MemoryStream imageStream)
        {
            IWParagraph currentParagraph = section.AddParagraph();
            AddImageToParagraph(imageStream, currentParagraph);
        }

        private void AddImageToParagraph(MemoryStream imageStream, IWParagraph currentParagraph)
        {
            Stream resizedImageStream = ResizeImage(imageStream, out int printHeight, out int printWidth);
            currentParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            IWPicture enlargedPicture = currentParagraph.AppendPicture(resizedImageStream);
            enlargedPicture.Height = printHeight;
            enlargedPicture.Width = printWidth;
        }

        /// <summary>
        /// Scales the bitmap to fit 1100 px on its longer side and re-encodes it as JPEG quality
        /// 80. The print size keeps the longer side at 350. For example, 2000x1000 gives 1100x550 px
        /// printed at 350x175.
        /// </summary>
        private Stream ResizeImage(MemoryStream imageStream, out int printHeight, out int printWidth)
        {
            SKBitmap bitmap = LoadBitmap(imageStream);

            // resize the image to a more reasonable/printable size
            int height = 1100;     // can't explain whyyyy... bubt doesn't work with anything bigger than this... 
                                //typical 72 dpi is 792 x 612 (t start)
            int width = 1100;
            printHeight = 350;
            printWidth = 350;

            // auto detect/guess whether it's landscape or portrait
            if (bitmap.Height > bitmap.Width)
            {
                // it's portrait... swap it...
                double ratio = (double)bitmap.Width / bitmap.Height;

                // make the output match other dimensions, but swapped...
                width = (int)(width * ratio);
                // For portrait images the print width shrinks with the aspect ratio. A 1000x3000
                // image prints at 116x350.
                printWidth = (int)(printWidth * ratio);
            }
            else
            {
                // it's landscape
                double ratio = (double)bitmap.Height / bitmap.Width;

                height = (int)(height * ratio);
                printHeight = (int)(printHeight * ratio);
            }

            // do the resizing bit
            SKImageInfo info = new SKImageInfo(width, height);
            SKBitmap scaledBitmap = bitmap.Resize(info, SKFilterQuality.Medium);
            SKImage scaledImage = SKImage.FromBitmap(scaledBitmap);
            SKData scaledImageData = scaledImage.Encode(SKEncodedImageFormat.Jpeg, 80);
            Stream result = scaledImageData.AsStream();
            scaledImage.Dispose();
            scaledBitmap.Dispose();
            bitmap.Dispose();
            return result;
        }

        /// <summary>
        /// Rewinds the stream because the copy left it at the end. SKCodec.Create returns null for
        /// data it does not recognise, and that would throw here.
        /// </summary>
        private SKBitmap LoadBitmap(MemoryStream imageStream)
        {
            imageStream.Position = 0;
            using (var managedStream = new SKManagedStream(imageStream))
            using (var codec = SKCodec.Create(managedStream))
            {
                SKBitmap bitmap = new SKBitmap(codec.Info);
                codec.GetPixels(bitmap.Info, bitmap.GetPixels());
                return bitmap;
            }
        }
    }
}
