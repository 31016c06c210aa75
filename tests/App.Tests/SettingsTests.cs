using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using MelriZo.Host;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using MelriZo.UI.About;
using MelriZo.UI.Acknowledge;
using MelriZo.UI.ActionBar;
using MelriZo.UI.Main;
using MelriZo.UI.Settings;
using MelriZo.UI.UserProfile.Update;
using MelriZo.UI.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Tests;

public class SettingsTests
{
    // Fields, so the callbacks' target is the test itself: MessagingCenter keeps a callback only while its target lives.
    private int counted, synced;

    private const string MainClip = "MelriZo.Resx.Audio.Main.mp3", SettingsClip = "MelriZo.Resx.Audio.Settings.mp3";

    private static async Task<MainPageViewModel> SubscribedUserOnMain(AppSession session)
    {
        await session.OnboardAsync();
        await session.SubscribeAsync();
        return await AppSession.ViewModel<MainPageViewModel>();
    }

    private static async Task<SettingsPage> OpenSettings(AppSession session, MainPageViewModel main)
    {
        await AppSession.Do(() =>
        {
            main.OpenDrawerCommand.Execute(null);
            main.SettingsCommand.Execute(null);
        });
        return await session.WaitForPage<SettingsPage>();
    }

    // The app closed and opened again on the same phone: it signs the user in from what it keeps.
    private static Task Reopen() => HostPlatform.InvokeAsync(() => HostPlatform.LoadApplication(new MelriZo.App()));

    [Fact]
    public async Task TheSettingsAreKeptAboutNamesTheUserAndAReturningUserIsAskedForThePasscodeOnlyOutsideTheChosenFrequency()
    {
        await using var session = await AppSession.Start();
        var main = await SubscribedUserOnMain(session);
        Assert.DoesNotContain(main.Tiles.Tiles, tile => tile.Id == CategoryId.Financial);
        var settings = (SettingsPageViewModel)(await OpenSettings(session, main)).BindingContext;

        // No fingerprint sensor and no sponsor: neither biometric sign-in nor the professional forms are offered.
        Assert.False(settings.BiometricSupported || settings.EnableProSettings);
        await AppSession.Do(() =>
        {
            settings.EnableDetailedFinancials = true;
            settings.EnableAttachmentsOnWifi = true;
            settings.EnableAudioHelp = false;
            settings.SecurityPasscodePrompt = SecurityPasscodeService.EveryHour;
        });
        await AppSession.Until(() => main.Tiles.Tiles.Any(tile => tile.Id == CategoryId.Financial));

        await AppSession.Do(() => settings.AboutCommand.Execute(null));
        await session.WaitForPage<AboutPage>();
        var about = await AppSession.ViewModel<AboutPageViewModel>();
        Assert.Equal((session.Email, $"{AppInfo.VersionString} - production"), (about.Email, about.AppVersion));
        await AppSession.Do(() => about.BackCommand.Execute(null));
        await session.WaitForPage<SettingsPage>();

        // The app comes back with the settings kept: half an hour after the last unlock it opens on Main, an hour
        // after it asks for the passcode first.
        Preferences.Set(SecurityPasscodeService.AppLastPromptKeyName, DateTime.Now.AddMinutes(-30));
        await Reopen();
        await session.WaitForPage<MainPage>();
        var stored = AppIocSetup.Container.Resolve<IAppSettings>();
        Assert.True(stored.EnableDetailedFinancials && stored.EnableAttachmentsOnWifi && !stored.EnableAudioHelp);
        Preferences.Set(SecurityPasscodeService.AppLastPromptKeyName, DateTime.Now.AddHours(-1));
        await Reopen();
        await session.UnlockAsync(AppSession.Passcode);
        await session.WaitForPage<MainPage>();
    }

    [Fact]
    public async Task TheEditedProfileIsSavedOnlyWhenCompleteAndShownOnMainAndThePrivacyPolicyOpens()
    {
        await using var session = await AppSession.Start();
        var main = await SubscribedUserOnMain(session);

        async Task<UserProfileUpdatePageViewModel> EditProfile(string birthdate)
        {
            await AppSession.Do(() => main.ProfileCommand.Execute(null));
            await session.WaitForPage<UserProfileUpdatePage>();
            var profile = await AppSession.ViewModel<UserProfileUpdatePageViewModel>();
            await AppSession.Until(() => profile.Email.Value == session.Email);
            await AppSession.Do(() =>
            {
                profile.Name.Value = "Ann Lee";
                profile.PostalCode.Value = "90210";
                profile.Birthdate.Value = birthdate;
                profile.BackCommand.Execute(null);
            });
            await session.WaitForPage<MainPage>();
            main = await AppSession.ViewModel<MainPageViewModel>();
            return profile;
        }

        // Leaving the page saves the profile, and only once every field is filled in.
        var incomplete = await EditProfile(null);
        await AppSession.Until(() => !incomplete.Birthdate.IsValid);
        Assert.Null(session.ServerHolds("users").SelectToken("$..Profile.Name"));

        await EditProfile("1970-01-02");
        await AppSession.Until(() => (string)session.ServerHolds("users").SelectToken("$..Profile.Name") == "Ann Lee");
        await AppSession.Until(() => main.UserName.Trim() == "Ann Lee");

        await AppSession.Do(() => main.PrivacyPolicyCommand.Execute(null));
        var web = await session.WaitForPage<WebViewPage>();
        Assert.Equal("https://app-site.example/privacy-policy", await HostPlatform.InvokeAsync(() => ((UrlWebViewSource)((StackLayout)web.Content).Children.OfType<WebView>().Single().Source).Url));
        await AppSession.Do(() => ((WebViewPageViewModel)web.BindingContext).BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();
    }

    [Fact]
    public async Task MainPlaysItsClipOnlyOnceAndTheAudioButtonOfSettingsPlaysAndStopsItsClip()
    {
        await using var session = await AppSession.Start();
        var main = await SubscribedUserOnMain(session);
        var settings = AppIocSetup.Container.Resolve<IAppSettings>();
        var player = AppIocSetup.Container.Resolve<Plugin.SimpleAudioPlayer.ISimpleAudioPlayer>();

        // Main has appeared twice, before and after the purchase; Settings does not play by itself.
        Assert.Equal(1, settings.AudioHelpPlayStatus[MainClip]);
        var page = await OpenSettings(session, main);
        var bar = await HostPlatform.InvokeAsync(() => ((StackLayout)page.Content).Children.OfType<ActionBarView>().Single().ViewModel);
        await AppSession.Until(() => bar.AudioHelpName == SettingsClip && bar.ShowAudioHelpButton);
        Assert.False(settings.AudioHelpPlayStatus.ContainsKey(SettingsClip));

        // A tap plays the clip to its end; a tap while it plays stops it.
        await AppSession.Do(() => bar.AudioHelpCommand.Execute(null));
        Assert.Equal(1, settings.AudioHelpPlayStatus[SettingsClip]);
        await AppSession.Until(() => !player.IsPlaying && bar.AudioPlayStatus == AudioPlayStatus.DoNotAutoPlay);
        await AppSession.Do(() =>
        {
            bar.AudioHelpCommand.Execute(null);
            Assert.Equal(AudioPlayStatus.Playing, bar.AudioPlayStatus);
            bar.AudioHelpCommand.Execute(null);
        });
        Assert.False(player.IsPlaying);
        Assert.Equal(AudioPlayStatus.DoNotAutoPlay, bar.AudioPlayStatus);

        // Turning audio help off forgets what was played.
        await AppSession.Do(() => ((SettingsPageViewModel)page.BindingContext).EnableAudioHelp = false);
        Assert.Empty(settings.AudioHelpPlayStatus);
    }

    [Fact]
    public async Task SleepSuspendsTheSyncAndResumeReloadsTheProfileClearingTheCachesOnlyAfterTenMinutes()
    {
        await using var session = await AppSession.Start();
        await session.WaitForPage<AcknowledgePage>();
        var app = await HostPlatform.InvokeAsync(() => Application.Current);
        var sync = AppIocSetup.Container.Resolve<ICloudSyncService>();
        var users = AppIocSetup.Container.Resolve<IUserDataService>();
        MessagingCenter.Subscribe<ICategoriesService, ICategory>(this, "CountChanged", (sender, category) => counted++);
        MessagingCenter.Subscribe<ICloudSyncDataService>(this, "cloud-sync-compeleted", sender => synced++);

        // A resume that follows no sleep counts as a long one: the caches are read again.
        await AppIocSetup.Container.Resolve<IUserProfileDataService>().UpdateProfile(new UserProfile { Name = "Ann" });
        await HostPlatform.InvokeAsync(app.SendResume);
        await AppSession.Until(() => counted > 0 && users.CurrentUser.FirstName == "Ann");

        await HostPlatform.InvokeAsync(app.SendSleep);
        await AppSession.Until(() => sync.IsSuspended);

        // Back within ten minutes: the profile is reloaded and the sync restarted, the caches kept.
        counted = 0;
        await AppIocSetup.Container.Resolve<IUserProfileDataService>().UpdateProfile(new UserProfile { Name = "Bea" });
        await HostPlatform.InvokeAsync(app.SendResume);
        await AppSession.Until(() => synced > 0 && users.CurrentUser.FirstName == "Bea");
        Assert.Equal(0, counted);

        // A pass, even one cancelled before it starts, has ended with its message when it returns.
        var pass = AppIocSetup.Container.Resolve<ICloudSyncDataService>();
        synced = 0;
        await pass.RunSync(false, false, false, new System.Threading.CancellationToken(true));
        await pass.RunSync(false, false, false, default);
        Assert.Equal(2, synced);

        // A push refused within 15 s of a pass is retried later, also after a sleep dropped the retry armed before it.
        MessagingCenter.Send("", "local-data-saved");
        await HostPlatform.InvokeAsync(app.SendSleep);
        await Task.Delay(500);
        synced = 0;
        await HostPlatform.InvokeAsync(app.SendResume);
        await AppSession.Until(() => synced == 1);
        MessagingCenter.Send("", "local-data-saved");
        await AppSession.Until(() => synced == 2);
    }
}
