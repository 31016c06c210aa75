/*
 * Plays help clips embedded as mp3 manifest resources through ISimpleAudioPlayer and decides which
 * clips to auto-play from per-clip play counts in IAppSettings.AudioHelpPlayStatus. Each AutoPlay
 * method first runs a CanAutoPlay check, which picks a clip, posts
 * "AudioHelpAutoPlayStatusChecked" with its name and reports whether its status is AutoPlay.
 * PlayAudio then loads the stream, records the clip as current, raises its count and sends
 * "AudioHelpPlayed". The current clip name is shared with Stop, which clears it, and with the
 * status check, which reports Playing for it.
 */
using System;
using MelriZo.Models.Enums;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MelriZo.Services
{
    public class AudioHelpService : IAudioHelpService
    {
        #region Fields
        private readonly ISimpleAudioPlayer simpleAudioPlayer;
        private readonly IAppSettings appSettings;
        #endregion

        #region Constructors
        public AudioHelpService(ISimpleAudioPlayer simpleAudioPlayer, IAppSettings appSettings)
        {
            this.simpleAudioPlayer = simpleAudioPlayer;
            this.appSettings = appSettings;
        }
        #endregion

        #region Constants
        private const int MaxAutoPlayTimes = 0;
        #endregion

        #region Static Member Functions
        private static string GetAudioFileName(string name)
        {
            // Builds the manifest resource name, e.g. "Intro" becomes
            // "MelriZo.Resx.Audio.Intro.mp3".
            return $"MelriZo.Resx.Audio.{name}.mp3";
        }          
        #endregion

        #region Private Member Functions
        private void IncrementAudioPlayStatus(string name)
        {
            // Each AudioHelpPlayStatus get deserializes a fresh dictionary, so the change is made
            // on this local copy and written back at the end. A count of 2 becomes 3, and a
            // missing name starts at 1.
            var audioHelpStatus = appSettings.AudioHelpPlayStatus;
            if (appSettings.AudioHelpPlayStatus.ContainsKey(name))
            {
                var value = appSettings.AudioHelpPlayStatus[name];
                value++;
                audioHelpStatus[name] = value;
            }
            else
            {
                audioHelpStatus.Add(name, 1);
            }
            appSettings.AudioHelpPlayStatus = audioHelpStatus;
        }
        #endregion

        #region Member Functions
        /// <summary>
        /// Expects the full resource name built by GetAudioFileName, not a short page name. Returns
        /// false when the name is empty, when the resource is missing, or when loading or playing
        /// throws; the last two cases are reported to App Center Crashes.
        /// </summary>
        public bool PlayAudio(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                if (AudioFileExists(name))
                {
                    try
                    {
                        var stream = GetType().Assembly.GetManifestResourceStream(name);
                        simpleAudioPlayer.Load(stream);
                        simpleAudioPlayer.Play();
                        // Reached only when Play returned without throwing, so the count and the
                        // AudioHelpPlayed message cover only those clips.
                        currentPlayingAudioHelpName = name;
                        IncrementAudioPlayStatus(name);
                        MessagingCenter.Send(this as IAudioHelpService, "AudioHelpPlayed", name);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
                else
                {
                    Crashes.TrackError(new ApplicationException($"'{name}' audio help file not found."));
                }
            }
            return false;
        }

        bool AudioFileExists(string name)
        {
            return GetType().Assembly.GetManifestResourceInfo(name) != null;
        }

        static string GetCategoryAudioName(string categoryName)
        {
            return GetAudioFileName($"Category_{categoryName}");
        }

        static string GetCategoryFormAudioName(string categoryName)
        {
            // Form clips use a Form_ prefix, so "Default" becomes
            // "MelriZo.Resx.Audio.Form_Default.mp3", the fallback used by AutoPlayForm.
            return GetAudioFileName($"Form_{categoryName}");
        }

        public void AutoPlayPage(string pageName, bool onlyPlayOnce = false, string pageSecondaryName = null)
        {
            if (CanAutoPlayPage(pageName, onlyPlayOnce, pageSecondaryName))
            {
                var name = GetAudioFileName(pageName);
                // CanAutoPlayPage has already approved one clip. Rechecking the primary clip picks
                // it when its status is AutoPlay; otherwise the else branch plays the secondary
                // clip. CanAutoPlayPage approves the secondary only when the primary is
                // DoNotAutoPlay and a secondary name is given.
                if (GetAudioHelpPlayStatus(name, onlyPlayOnce) == AudioPlayStatus.AutoPlay)
                {
                    PlayAudio(name);
                }
                else
                {
                    name = GetAudioFileName(pageSecondaryName);
                    if (GetAudioHelpPlayStatus(name) == AudioPlayStatus.AutoPlay)
                    {
                        PlayAudio(name);
                    }
                }
            }
        }

        public void AutoPlayCategory(CategoryId categoryId)
        {
            if (CanAutoPlayCategory(categoryId))
            {
                var name = GetCategoryAudioName(categoryId.ToString());
                PlayAudio(name);
            }
        }

        public void AutoPlayForm(CategoryId categoryId)
        {
            if (CanAutoPlayForm(categoryId))
            {
                var name = GetCategoryFormAudioName(categoryId.ToString());
                // If the category's own form clip fails to play, the method falls back to the
                // Default form clip.
                if (!PlayAudio(name))
                {
                    name = GetCategoryFormAudioName("Default");
                    PlayAudio(name);
                }
            }
        }

        public AudioPlayStatus GetAudioHelpPlayStatus(string name)
        {
            return GetAudioHelpPlayStatus(name, false);
        }

        AudioPlayStatus GetAudioHelpPlayStatus(string name, bool onlyPlayOnce)
        {
            // The settings switch is checked first, so disabled audio help reads as NoAudio even
            // while a clip plays. The Playing check then matches only the clip PlayAudio last
            // started.
            if (!appSettings.EnableAudioHelp)
            {
                return AudioPlayStatus.NoAudio;
            }
            if (simpleAudioPlayer.IsPlaying && currentPlayingAudioHelpName == name)
            {
                return AudioPlayStatus.Playing;
            }
            if (!AudioFileExists(name))
            {
                return AudioPlayStatus.NoAudio;
            }
            if (appSettings.AudioHelpPlayStatus.ContainsKey(name))
            {
                var value = appSettings.AudioHelpPlayStatus[name];  
                // Example: with onlyPlayOnce, a count of 0 gives AutoPlay and 1 gives
                // DoNotAutoPlay. Without it, any count, even 0, gives DoNotAutoPlay, because
                // MaxAutoPlayTimes is 0.
                if ((!onlyPlayOnce && value >= MaxAutoPlayTimes) || (onlyPlayOnce && value > 0))
                {
                    return AudioPlayStatus.DoNotAutoPlay;
                }
                else
                {
                    return AudioPlayStatus.AutoPlay;
                }
            }
            else
            {
                // A clip that has never been played auto-plays only when onlyPlayOnce is set.
                if (onlyPlayOnce)
                {
                    return AudioPlayStatus.AutoPlay;
                }
                else
                {
                    return AudioPlayStatus.DoNotAutoPlay;
                }
            }
        }

        bool CanAutoPlayPage(string pageName, bool onlyPlayOnce, string secondaryName)
        {
            var name = GetAudioFileName(pageName);
            AudioPlayStatus playStatus = GetAudioHelpPlayStatus(name, onlyPlayOnce);
            // The secondary clip is considered only when the primary exists but should not
            // auto-play, not when the primary is missing or already playing.
            if ((playStatus == AudioPlayStatus.DoNotAutoPlay) && !string.IsNullOrEmpty(secondaryName))
            {
                name = GetAudioFileName(secondaryName);
                playStatus = GetAudioHelpPlayStatus(name);
            }
            // Posted through MainThread so subscribers run on the UI thread; the name sent is
            // whichever clip decided the result.
            MainThread.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this as IAudioHelpService, "AudioHelpAutoPlayStatusChecked", name); });
            return playStatus == AudioPlayStatus.AutoPlay;
        }

        bool CanAutoPlayCategory(CategoryId categoryId)
        {
            var name = GetCategoryAudioName(categoryId.ToString());
            MainThread.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this as IAudioHelpService, "AudioHelpAutoPlayStatusChecked", name); });
            return GetAudioHelpPlayStatus(name) == AudioPlayStatus.AutoPlay;
        }

        bool CanAutoPlayForm(CategoryId categoryId)
        {
            var name = GetCategoryFormAudioName(categoryId.ToString());
            var status = GetAudioHelpPlayStatus(name);
            // Only a missing category form clip (NoAudio) switches the check to the Default clip;
            // DoNotAutoPlay on the category clip ends the check.
            if (status == AudioPlayStatus.NoAudio)
            {
                name = GetCategoryFormAudioName("Default");
                status = GetAudioHelpPlayStatus(name);
            }
            MainThread.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this as IAudioHelpService, "AudioHelpAutoPlayStatusChecked", name); });
            return status == AudioPlayStatus.AutoPlay;
        }

        public void Stop(bool disableAutoPlay = false)
        {
            try
            {
                simpleAudioPlayer.Stop();
                if (disableAutoPlay)
                {
                    var audioHelpStatus = appSettings.AudioHelpPlayStatus;
                    // Stores a count of 0 for the current clip instead of removing the entry, so
                    // the name stays present for later status checks.
                    if (appSettings.AudioHelpPlayStatus.ContainsKey(currentPlayingAudioHelpName))
                    {
                        audioHelpStatus[currentPlayingAudioHelpName] = 0;
                    }
                    else
                    {
                        audioHelpStatus.Add(currentPlayingAudioHelpName, 0);
                    }
                    appSettings.AudioHelpPlayStatus = audioHelpStatus;
                }
                // Cleared so GetAudioHelpPlayStatus no longer reports Playing for the stopped
                // clip.
                currentPlayingAudioHelpName = "";
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public bool IsPlaying()
        {
            return simpleAudioPlayer.IsPlaying;
        }

        /// <summary>
        /// Full resource name of the clip PlayAudio last started; it is null before the first play
        /// and empty after Stop.
        /// </summary>
        private string currentPlayingAudioHelpName;
        #endregion
    }
}
