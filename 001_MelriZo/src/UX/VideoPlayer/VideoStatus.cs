/*
 * Player states; NotReady is zero, so it is the default.
 */
namespace MelriZo.UX.VideoPlayer
{
    public
    enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
