using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace BelbeLor.Core.UI.Interfaces
{
    /// <summary>
    /// Takes or picks photos and videos.
    /// </summary>
    public interface ICameraService
    {
        /// <summary>
        /// Asks the user how to get a photo and returns it, or null.
        /// </summary>
        Task<MediaFile> GetPhoto(string actionTitle);

        /// <summary>
        /// Asks the user how to get a video and returns it, or null.
        /// </summary>
        Task<MediaFile> GetVideo(string actionTitle);
    }
}
