/*
 * Asks the API to generate a PDF for locations. The options are serialized to JSON and posted
 * through HttpApiClient to the locations path of the pdf resource at the configured API URL. The
 * response body is returned as a string, unchanged.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class PdfCloudService : HttpApiClient, IPdfCloudService
    {
        public PdfCloudService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings) 
            : base("pdf", environmentService.Config.ApiUrl,authenticationService, appSettings)
        {
        }

        public async Task<string> GenerateLocationPdf(LocationPdfOptions options)
        {
            var data = JsonConvert.SerializeObject(options);
            return await InvokeRequest(InvokeHttpVerb.Post, data, "locations");
        }
    }
}
