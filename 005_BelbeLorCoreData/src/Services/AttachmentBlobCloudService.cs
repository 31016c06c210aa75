/*
 * Uploads and downloads attachment file contents as blobs over its own HttpClient, outside the
 * shared REST helper. An upload posts the stream as multipart form data, with an optional owner id
 * as an extra path segment. A download writes the response body into a stream the caller supplies,
 * and the owner id is sent as a query parameter. Before each request a bearer token is fetched and
 * set on the client's default headers.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services {
    public class AttachmentBlobCloudService: IAttachmentBlobCloudService
    {
        private readonly HttpClient client;
        private readonly IAuthenticationService authenticationService;
        private readonly string baseUri;

        public AttachmentBlobCloudService(IEnvironmentService environmentService, 
            IAuthenticationService authenticationService) {
            this.authenticationService = authenticationService;

            client = new HttpClient();

            // With a null Config, the null ApiUrl concatenates as empty, leaving only
            // "/attachments/blobs".
            baseUri = environmentService.Config?.ApiUrl + "/attachments/blobs";
        }
        
        public async Task<AttachmentUpload> UploadAttachment(string fileName, Stream fileStream)
        {
            // Uploads with no owner, so the file goes to the base blob address.
            return await UploadAttachment(fileName, fileStream, null);
        }

        public async Task<AttachmentUpload> UploadAttachment(string fileName, Stream fileStream, string ownerId) {
            var uri = baseUri;
            if (!string.IsNullOrEmpty(ownerId)) {
                // The owner goes in the path here, for example ".../attachments/blobs/o2", while
                // downloads pass it as a query parameter.
                uri = baseUri + "/" + ownerId;                
            }
            
            var form = new MultipartFormDataContent {
                {new StreamContent(fileStream), "attachment", fileName ?? ""} // name of property as expected by service
            };

            // The token is requested on every call, so each request carries the current one.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await authenticationService.GetBearerToken());

            var response = await client.PostAsync(uri, form);
            if (response.IsSuccessStatusCode) {
                var attachmentUploadJson = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<AttachmentUpload>(attachmentUploadJson);
            }

            // A failed upload does not throw; the response body is returned as the ErrorMessage,
            // with the other fields left unset.
            return new AttachmentUpload { ErrorMessage = await response.Content.ReadAsStringAsync() };
        }
        
        public async Task<bool> DownloadAttachment(string id, Stream fileStream, string ownerId)
        {
            // For id "a1" and owner "o2" this gives ".../blobs/a1?ownerId=o2"; an empty owner
            // gives ".../blobs/a1".
            var blobUri = string.IsNullOrEmpty(ownerId) ? baseUri + "/" + id : baseUri + "/" + id + "?ownerId=" + ownerId;
            
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", await authenticationService.GetBearerToken());

            var response = await client.GetAsync(blobUri);
            if (!response.IsSuccessStatusCode)
            {
                var errorMessage = await response.Content.ReadAsStringAsync();
                // The failure is reported to App Center with the service's error text, and the
                // method returns false without writing to the stream.
                Crashes.TrackError(new ApplicationException("Download attachment error for attachment ID: " +
                                                                         id + " and owner: " + ownerId + ".\n\n" + errorMessage),
                    new System.Collections.Generic.Dictionary<string, string> {{"id", id + "?ownerId=" + ownerId}});
                return false;
            }

            var blobContent = response.Content;
            // Buffers the whole blob in memory before copying it into the caller's stream.
            await blobContent.LoadIntoBufferAsync();
            
            await blobContent.CopyToAsync(fileStream);
            return true;
        }
    }
}
