/*
 * NoAudio is zero, so default(AudioPlayStatus) means no audio.
 */
namespace MelriZo.Services
{
    public enum AudioPlayStatus
    {
        NoAudio = 0,
        DoNotAutoPlay = 1,
        AutoPlay = 2,
        Playing = 3
    }
}
