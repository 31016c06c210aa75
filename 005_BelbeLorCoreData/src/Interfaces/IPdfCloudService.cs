/*
 * Requests a location PDF from the cloud and returns a string result.
 */
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IPdfCloudService
    {
        Task<string> GenerateLocationPdf(LocationPdfOptions options);
    }
}
