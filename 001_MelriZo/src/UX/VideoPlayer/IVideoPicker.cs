/*
 * Asynchronously picks a video file and returns it as a string.
 */
using System.Threading.Tasks;

namespace MelriZo.UX.VideoPlayer
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
