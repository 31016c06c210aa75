using MelriZo.Models.Dtos;
using System.IO;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IPrintFormsService
    {
        /// <summary>
        /// Prints the specified include pictures.
        /// </summary>
        /// <param name="includePictures">if set to <c>true</c> [include pictures].</param>
        /// <param name="includePasswords">if set to <c>true</c> [include passwords].</param>
        /// <param name="includePdfFiles">if set to <c>true</c> [include PDF files].</param>
        /// <returns></returns>
        Task<Stream> Print(bool includePictures, bool includePasswords, bool includePdfFiles);

        /// <summary>
        /// Prints a single record under the given title, separate from the full export above.
        /// </summary>
        Task<Stream> Print(Record formRecord, string title);
    }
}
