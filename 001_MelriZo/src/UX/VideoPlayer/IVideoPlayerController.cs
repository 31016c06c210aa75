/*
 * Exposes a video player's status and duration, both of them settable.
 */
using System;

namespace MelriZo.UX.VideoPlayer
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }
}
