// Stands in for Plugin.SimpleAudioPlayer, which is not served: a player without a speaker that plays a loaded MP3 for as long as its frames last.
using System;
using System.Diagnostics;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayerImplementation();
    }

    public interface ISimpleAudioPlayer
    {
        bool IsPlaying { get; }

        bool Load(Stream audioStream);

        void Play();

        void Stop();
    }

    public class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private static readonly int[] Mpeg1Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        private static readonly int[] Mpeg2Kbps = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        private static readonly int[] Mpeg1SampleRates = { 44100, 48000, 32000 };

        private readonly Stopwatch playing = new Stopwatch();
        private TimeSpan length;

        public bool IsPlaying => playing.IsRunning && playing.Elapsed < length;

        public bool Load(Stream audioStream)
        {
            Stop();
            length = TimeSpan.Zero;
            if (audioStream == null)
            {
                return false;
            }

            using (var data = new MemoryStream())
            {
                audioStream.CopyTo(data);
                length = GetLength(data.ToArray());
            }

            return true;
        }

        public void Play()
        {
            playing.Restart();
        }

        public void Stop()
        {
            playing.Reset();
        }

        /// <summary>
        /// Adds up the MPEG audio layer III frames from the start of the data (after an ID3v2 tag);
        /// each frame header gives the frame's size and how long it sounds.
        /// </summary>
        private static TimeSpan GetLength(byte[] data)
        {
            var i = 0;
            if (data.Length >= 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
            {
                i = 10 + ((data[6] & 0x7F) << 21 | (data[7] & 0x7F) << 14 | (data[8] & 0x7F) << 7 | (data[9] & 0x7F));
            }

            double seconds = 0;
            while (i + 4 <= data.Length && data[i] == 0xFF && (data[i + 1] & 0xE0) == 0xE0)
            {
                var version = (data[i + 1] >> 3) & 3; // 3: MPEG-1, 2: MPEG-2, 0: MPEG-2.5
                var layer = (data[i + 1] >> 1) & 3; // 1: layer III
                var bitrateIndex = data[i + 2] >> 4;
                var sampleRateIndex = (data[i + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || bitrateIndex == 0 || bitrateIndex == 15 || sampleRateIndex == 3)
                {
                    break;
                }

                var sampleRate = Mpeg1SampleRates[sampleRateIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                var bitrate = (version == 3 ? Mpeg1Kbps : Mpeg2Kbps)[bitrateIndex] * 1000;
                var samples = version == 3 ? 1152 : 576;
                var padding = (data[i + 2] >> 1) & 1;
                i += samples / 8 * bitrate / sampleRate + padding;
                seconds += (double)samples / sampleRate;
            }

            return TimeSpan.FromSeconds(seconds);
        }
    }
}
