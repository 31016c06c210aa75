using MelriZo.Models.Enums;

namespace MelriZo.Services.Interfaces
{
    public interface IAudioHelpService
    {
        /// <summary>
        /// pageSecondaryName is optional; when it is null, only pageName identifies the audio.
        /// </summary>
        void AutoPlayPage(string pageName, bool onlyPlayOnce = false, string pageSecondaryName = null);

        void AutoPlayCategory(CategoryId categoryId);

        void AutoPlayForm(CategoryId categoryId);

        /// <summary>
        /// Returns whether playback started, so callers can tell that a name has no audio.
        /// </summary>
        bool PlayAudio(string name);

        /// <summary>
        /// Used to tell NoAudio apart from the play states before offering playback.
        /// </summary>
        AudioPlayStatus GetAudioHelpPlayStatus(string name);

        /// <summary>
        /// Stops this instance.
        /// </summary>
        /// <param name="disableAutoPlay">if set to <c>true</c> [disable automatic play].</param>
        void Stop(bool disableAutoPlay = false);

        /// <summary>
        /// Determines whether audio is playing.
        /// </summary>
        /// <returns></returns>
        bool IsPlaying();
    }
}
