using System;
using Xamarin.Forms;

namespace MelriZo.UX.VideoPlayer
{
    /// <summary>
    /// View that holds a video source and the state of its playback. Status and Duration are set
    /// through IVideoPlayerController by whatever plays the video; Play, Pause and Stop change the
    /// status directly.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        #region bindable properties

        public static readonly BindableProperty AreTransportControlsEnabledProperty =
            BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoPlayer), true);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        private static readonly BindablePropertyKey StatusPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);

        public static readonly BindableProperty StatusProperty = StatusPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey DurationPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), new TimeSpan());

        public static readonly BindableProperty DurationProperty = DurationPropertyKey.BindableProperty;

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(VideoPlayer), new TimeSpan());

        #endregion bindable properties

        #region properties

        public bool AreTransportControlsEnabled
        {
            get => (bool)GetValue(AreTransportControlsEnabledProperty);
            set => SetValue(AreTransportControlsEnabledProperty, value);
        }

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// When set, a new source starts playing as soon as it is assigned.
        /// </summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public VideoStatus Status => (VideoStatus)GetValue(StatusProperty);

        VideoStatus IVideoPlayerController.Status
        {
            get => Status;
            set => SetValue(StatusPropertyKey, value);
        }

        public TimeSpan Duration => (TimeSpan)GetValue(DurationProperty);

        TimeSpan IVideoPlayerController.Duration
        {
            get => Duration;
            set => SetValue(DurationPropertyKey, value);
        }

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        #endregion properties

        #region public methods

        public void Play() => SetValue(StatusPropertyKey, VideoStatus.Playing);

        public void Pause() => SetValue(StatusPropertyKey, VideoStatus.Paused);

        /// <summary>
        /// Stops playback and goes back to the start of the video.
        /// </summary>
        public void Stop()
        {
            SetValue(StatusPropertyKey, VideoStatus.Paused);
            Position = new TimeSpan();
        }

        #endregion public methods

        /// <summary>
        /// A new source starts from its beginning, and its length is unknown until it is set
        /// through the controller.
        /// </summary>
        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var player = (VideoPlayer)bindable;
            player.SetValue(StatusPropertyKey, VideoStatus.NotReady);
            player.SetValue(DurationPropertyKey, new TimeSpan());
            player.Position = new TimeSpan();
            if (newValue != null && player.AutoPlay)
            {
                player.Play();
            }
        }
    }
}
