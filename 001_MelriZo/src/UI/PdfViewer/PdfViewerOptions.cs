/*
 * Holds what a PDF viewer needs to show a document: a busy message, an error message, and a
 * delegate that produces the PDF stream when it is invoked. LoadPdfFromUrl downloads a URL into a
 * memory stream. On a non-success status it reports the response body to App Center and returns
 * null.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelriZo.UI.PdfViewer
{
    public class PdfViewerOptions
    {
        #region Properties

        public string LoadPdfBusyMessage { get; set; }

        public string LoadPdfErrorMessage { get; set; }

        public Func<Task<Stream>> LoadPdfStream { get; set; }

        #endregion

        #region methods
        public async Task<Stream> LoadPdfFromUrl(string url)
        {
            var httpClient = new HttpClient();
            var httpResult = await httpClient.GetAsync(url);
            if (!httpResult.IsSuccessStatusCode)
            {
                var errorMessage = await httpResult.Content.ReadAsStringAsync();
                var ex = new ApplicationException($"Error loading PDF file.  Error:  {errorMessage}");
                Crashes.TrackError(ex, new Dictionary<string, string>() { { "url", url } });
            }
            else
            {
                var fileStream = new MemoryStream();
                var blobContent = httpResult.Content;
                await blobContent.LoadIntoBufferAsync();
                await blobContent.CopyToAsync(fileStream);
                return fileStream;
            }

            // Reached only on the failure branch, so callers get null rather than an exception.
            // The error is tracked, not thrown.
            return null;
        }
        #endregion
    }

}
