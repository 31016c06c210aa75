/*
 * Drives sign-up, subscription, unlocking, passcode reset and logout through the app against the
 * session's server and device stores. Each test starts its own session and disposes it with await
 * using. State is read two ways: from view models fetched on the UI thread, and from the JSON the
 * session reports the server and the device as holding. WrongPasscode reads the server's wrapped
 * data key so it can pick a passcode that the real decrypt rejects. Without that, the prompt could
 * accept a wrong passcode by chance and a failed-attempt wait would never end.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using MelriZo.Host;
using MelriZo.UI.Encryption.Reset;
using MelriZo.UI.InAppPurchase;
using MelriZo.UI.Main;
using MelriZo.UI.SecurityPasscode;
using MelriZo.UI.Signin;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace App.Tests;

public class OnboardingTests
{
    /// <summary>
    /// ServerUser is read again on every call, so each use sees the server's user as it stands
    /// after the latest step, which the key comparison after a reset relies on.
    /// </summary>
    private static JObject User(AppSession session) => (JObject)session.ServerUser().Value;

    // The prompt takes any passcode whose decrypt of the wrapped key does not throw, which a wrong one passes
    // about once in sixteen; a wrong passcode is picked that the stored keys reject.
    private static string WrongPasscode(AppSession session)
    {
        var keys = User(session)["Keys"];
        // Candidates are tried in order, and the first one whose decrypt throws is returned. First
        // throws if all 100 candidates decrypt without error.
        return Enumerable.Range(0, 100).Select(i => $"Wrong-Passcode-{i}").First(passcode =>
        {
            try
            {
                // A decrypt that does not throw means the prompt would accept this passcode, so
                // the candidate is skipped.
                CryptographyHelper.DecryptKeyWithPasscode(passcode, (string)keys["SymmetricDataIV"], Convert.FromBase64String((string)keys["SymmetricDataKey"]), 32);
                return false;
            }
            catch (CryptographicException)
            {
                return true;
            }
        });
    }

    [Fact]
    public async Task ANewUserAcceptsTheTermsSetsThePasscodeAndIsSentToBuyASubscription()
    {
        await using var session = await AppSession.Start();

        await session.OnboardAsync();

        // The main page is the root of the navigation stack, read on the UI thread. Right after
        // onboarding, with no subscription yet, the app is still disabled.
        var main = await HostPlatform.InvokeAsync(() => (MainPageViewModel)Application.Current.MainPage.Navigation.NavigationStack[0].BindingContext);
        Assert.False(main.IsAppEnabled);
        var user = User(session);
        // Accepting the documents stores version 1 of each of the three on the server user.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "DisclaimerVersion", "PrivacyVersion", "TermsVersion" }.Select(v => (int)user[v]));
        Assert.Equal(AppSession.RecoveryQuestion, (string)user["Keys"]["RecoveryQuestion"]);
        // Onboarding must upload every key, including the recovery-wrapped data key, because the
        // other tests unlock new devices and reset the passcode from these server copies.
        Assert.All(new[] { "SymmetricDataKey", "SymmetricDataIV", "RsaPrivateKey", "RsaPublicKey", "SymmetricDataRecoveryKey" }, k => Assert.NotEmpty((string)user["Keys"][k]));
        var purchase = await AppSession.ViewModel<InAppPurchasePageViewModel>();
        // Store products load asynchronously, so the button text is checked only once loading
        // reports done.
        await AppSession.Until(() => purchase.InAppPurchasesLoaded);
        Assert.Equal("Buy $2.99", purchase.MonthlySubscriptionBuyButtonText);
        Assert.Equal(0L, (long)user["SubscriptionExpirationDate"]);
    }

    [Fact]
    public async Task AnUnpaidBuyFailsWithAMessageAndAPaidOneEnablesTheApp()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        var purchase = await AppSession.ViewModel<InAppPurchasePageViewModel>();
        await AppSession.Until(() => purchase.InAppPurchasesLoaded);

        // The first buy ends in a Purchase Error alert, leaves the purchase page shown, and keeps
        // the expiration at 0. SubscribeAsync then completes a paid purchase.
        await AppSession.Do(() => purchase.MonthlySubscriptionCommand.Execute(null));
        await AppSession.Until(() => session.Alerts.Any(a => a.StartsWith("Purchase Error")));
        await session.WaitForPage<InAppPurchasePage>();
        Assert.Equal(0L, (long)User(session)["SubscriptionExpirationDate"]);

        await session.SubscribeAsync();

        Assert.Contains("Subscription: Subscription has been successfully activated.", session.Alerts);
        Assert.Equal("belrato.1month", (string)User(session)["SubscriptionProductId"]);
        var main = await AppSession.ViewModel<MainPageViewModel>();
        // The enabled feature must reach the user, the tile set and every individual tile; a tile
        // that missed the change would still block its form.
        Assert.True(main.User.Features.AppEnabled);
        Assert.True(main.Tiles.IsAppEnabled);
        Assert.All(main.Tiles.Tiles, tile => Assert.True(tile.IsAppEnabled));
    }

    [Fact]
    public async Task OnANewDeviceTheKeysComeFromTheServerAndOnlyThePasscodeUnlocksThem()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        // The first device's plain data key is kept to compare with the key the next device
        // derives after it unlocks.
        var dataKey = (string)session.DeviceHolds("securestorage")["SymmetricDataKey"];

        // The app closed at the passcode prompt asks for the passcode again when it starts.
        await session.NewDeviceAsync();
        await session.WaitForPage<SecurityPasscodePromptPage>();
        await session.RestartAsync();
        var failed = 0;
        // Failed attempts are counted through the prompt's message, with the session as the
        // subscriber.
        MessagingCenter.Subscribe<SecurityPasscodePromptPageViewModel>(session, "security-passcode-attempt-failed", _ => failed++);
        await session.UnlockAsync(WrongPasscode(session));
        // Waiting for exactly one failure shows that the wrong passcode was rejected, and the
        // prompt page must still be shown afterwards.
        await AppSession.Until(() => failed == 1);
        await session.WaitForPage<SecurityPasscodePromptPage>();
        await session.UnlockAsync(AppSession.Passcode);

        await session.WaitForPage<MainPage>();
        // The same key on both devices shows that the new device took the server's wrapped key and
        // decrypted it with the passcode.
        Assert.Equal(dataKey, (string)session.DeviceHolds("securestorage")["SymmetricDataKey"]);
    }

    [Fact]
    public async Task AForgottenPasscodeIsResetWithTheRecoveryAnswerAndTheNewOneUnlocksAnotherDevice()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        // The wrapped key held on the server before the reset, which the reset must replace.
        var wrappedKey = (string)User(session)["Keys"]["SymmetricDataKey"];
        await session.NewDeviceAsync();
        await session.WaitForPage<SecurityPasscodePromptPage>();
        var prompt = await AppSession.ViewModel<SecurityPasscodePromptPageViewModel>();

        await AppSession.Do(() => prompt.ForgotPasscodeCommand.Execute(null));
        await session.WaitForPage<ResetPasscodePage>();
        var reset = await AppSession.ViewModel<ResetPasscodePageViewModel>();
        // The reset page loads the recovery question asynchronously. Matching it to the question
        // set at onboarding shows that it came from the server.
        await AppSession.Until(() => reset.RecoveryQuestion == AppSession.RecoveryQuestion);
        await AppSession.Do(() =>
        {
            reset.RecoveryQuestionAnswer.Value = AppSession.RecoveryAnswer;
            reset.ValidateAnswerCommand.Execute(null);
        });
        // SetPasscode turns true only after the answer is accepted, and the new passcode fields
        // are filled only then.
        await AppSession.Until(() => reset.SetPasscode);
        await AppSession.Do(() =>
        {
            // The chained assignment gives the passcode and its confirmation the same value, so
            // the form's match check passes.
            reset.EncryptionPasscode.Value = reset.EncryptionPasscodeConfirmation.Value = "Quiet-Harbour-77";
            reset.DoneCommand.Execute(null);
        });
        await session.WaitForPage<MainPage>();
        // The new passcode rewraps the data key, so the server's copy must change.
        Assert.NotEqual(wrappedKey, (string)User(session)["Keys"]["SymmetricDataKey"]);

        await session.NewDeviceAsync();
        // A further new device unlocks with the new passcode, which shows the server now holds the
        // rewrapped key.
        await session.UnlockAsync("Quiet-Harbour-77");
        await session.WaitForPage<MainPage>();
    }

    [Fact]
    public async Task LoggingOutClearsTheDeviceAndSignsInAgain()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        // The refresh token on the device must also be listed on the server, so its removal there
        // can be checked after logout.
        var refreshToken = (string)session.DeviceHolds("securestorage")["refresh_token"];
        Assert.Contains(refreshToken, session.ServerHolds("refresh-tokens").Properties().Select(t => t.Name));
        Assert.NotNull(session.DeviceHolds("preferences")["AppLastPromptSecurityPasscodeDateTime"]);
        // A row that is pending upload is inserted so the check after logout can show that pending
        // uploads were cleared.
        await AppIocSetup.Container.Resolve<IDatabaseUtilitiesService>().DbContext.InsertAsync(new AttachmentEntity { Id = "pending", NeedsUploadingToCloud = true });
        var main = await AppSession.ViewModel<MainPageViewModel>();
        var sync = AppIocSetup.Container.Resolve<ICloudSyncService>();
        // The user service the pages load the profile with is the one the logout clears.
        Assert.Same(AppIocSetup.Container.Resolve<IUserDataService>(), AppIocSetup.Container.Resolve<System.Collections.Generic.IEnumerable<ILogoutHandler>>().OfType<IUserDataService>().Single());

        await AppSession.Do(() => main.LogoutCommand.Execute(null));

        // Signed in again with no keys on the device, the app asks for the passcode over the sign-in page.
        await session.WaitForPage<SecurityPasscodePromptPage>();
        // The prompt sits over the sign-in page, so the application's main page is the SigninPage
        // itself.
        Assert.IsType<SigninPage>(await HostPlatform.InvokeAsync(() => Application.Current.MainPage));
        // Logout suspends sync, drops pending uploads, clears the last-prompt preference and
        // revokes the refresh token on the server.
        Assert.True(sync.IsSuspended);
        Assert.False(await AppIocSetup.Container.Resolve<IDatabaseUtilitiesService>().CloudUploadsPending());
        Assert.Null(session.DeviceHolds("preferences")["AppLastPromptSecurityPasscodeDateTime"]);
        Assert.DoesNotContain(refreshToken, session.ServerHolds("refresh-tokens").Properties().Select(t => t.Name));
        await session.UnlockAsync(AppSession.Passcode);
        await session.WaitForPage<MainPage>();

        // Offline, the sign-out at the server fails, and the device is cleared all the same.
        await session.StopServerAsync();
        // The main page view model is fetched again from the page now shown, because the one read
        // before the logout belongs to the earlier sign-in.
        main = await AppSession.ViewModel<MainPageViewModel>();
        await AppSession.Do(() => main.LogoutCommand.Execute(null));
        await session.WaitForPage<SigninPage>();
        // The device's refresh token is gone even though the server could not be reached.
        Assert.Null(session.DeviceHolds("securestorage")["refresh_token"]);
    }
}
