using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using MelriZo.Host;
using MelriZo.Server;
using MelriZo.UI.Acknowledge;
using MelriZo.UI.Encryption.SetPhrase;
using MelriZo.UI.Encryption.SetRecovery;
using MelriZo.UI.InAppPurchase;
using MelriZo.UI.Main;
using MelriZo.UI.SecurityPasscode;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests;

/// <summary>
/// The stub server on a free loopback port and the real app under the host platform, each with a fresh data folder,
/// as README's commands start them.
/// </summary>
public sealed class AppSession : IAsyncDisposable
{
    public const string Passcode = "Harbour-Light-42";
    public const string RecoveryQuestion = "Which street did I grow up on?";
    public const string RecoveryAnswer = "Elm Row";

    private WebApplication server;

    public string ServerUrl { get; private set; }
    public string ServerData { get; } = Directory.CreateTempSubdirectory("melrizo-server").FullName;
    public string AppData { get; private set; } = Directory.CreateTempSubdirectory("melrizo-app").FullName;
    public string Email { get; } = $"user-{Guid.NewGuid():N}@example.org";

    /// <summary>The alerts the app has shown, as "title: message".</summary>
    public List<string> Alerts { get; } = new();

    /// <summary>The page the user sees: the top popup, else the app's shown page. Read on the main thread.</summary>
    public static Page Shown => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? HostPlatform.ShownPage;

    public static async Task<AppSession> Start(string roles = null)
    {
        var session = new AppSession();
        session.server = StubServer.Start(0, session.ServerData, new Dictionary<string, string> { ["Logging:LogLevel:Default"] = "Warning", [$"Roles:{session.Email}"] = roles });
        session.ServerUrl = session.server.Urls.Single();
        Environment.SetEnvironmentVariable("MELRIZO_DATA", session.AppData);
        Environment.SetEnvironmentVariable("MELRIZO_USER_EMAIL", session.Email);
        MelriZo.Host.Program.UseServer(session.ServerUrl);
        await session.StartApp();
        return session;
    }

    private async Task StartApp()
    {
        HostPlatform.Init();
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Alerts.Add($"{args.Title}: {args.Message}"));
        await HostPlatform.InvokeAsync(() => HostPlatform.LoadApplication(new MelriZo.App()));
    }

    /// <summary>
    /// Closes the app and starts it on a new device: a fresh app data folder, the same user and server. The user
    /// signs in again, and the app asks for the passcode in a popup once the keys are on the server.
    /// </summary>
    public async Task NewDeviceAsync()
    {
        await StopApp();
        AppData = Directory.CreateTempSubdirectory("melrizo-app").FullName;
        Environment.SetEnvironmentVariable("MELRIZO_DATA", AppData);
        await StartApp();
    }

    /// <summary>Closes the app and starts it again on the same device.</summary>
    public async Task RestartAsync()
    {
        await StopApp();
        await StartApp();
    }

    /// <summary>The view model of the page the user sees.</summary>
    public static Task<T> ViewModel<T>() => HostPlatform.InvokeAsync(() => (T)Shown.BindingContext);

    /// <summary>Does on the main thread what the user does on the shown page: fills entries, taps.</summary>
    public static Task Do(Action action) => HostPlatform.InvokeAsync(action);

    /// <summary>
    /// As a new user after sign-in: accepts the terms, sets the passcode and the recovery question and unlocks
    /// the passcode gate. A new user is not subscribed, so this ends on InAppPurchasePage over MainPage.
    /// </summary>
    public async Task OnboardAsync(string passcode = Passcode)
    {
        await WaitForPage<AcknowledgePage>();
        var terms = await ViewModel<AcknowledgePageViewModel>();
        await Do(() =>
        {
            terms.DisclaimerAcknowledgement = terms.PrivacyAcknowledgement = terms.TermsAcknowledgement = true;
            terms.AcknowledgeCommand.Execute(null);
        });
        await WaitForPage<SetPhrasePage>();
        var phrase = await ViewModel<SetPhrasePageViewModel>();
        await Do(() =>
        {
            phrase.EncryptionPasscode.Value = phrase.EncryptionPasscodeConfirmation.Value = passcode;
            phrase.NextCommand.Execute(null);
        });
        await WaitForPage<SetRecoveryPage>();
        var recovery = await ViewModel<SetRecoveryPageViewModel>();
        await Do(() =>
        {
            recovery.RecoveryQuestion.Value = RecoveryQuestion;
            recovery.RecoveryQuestionAnswer.Value = RecoveryAnswer;
            recovery.NextCommand.Execute(null);
        });
        await UnlockAsync(passcode);
        await WaitForPage<InAppPurchasePage>();
    }

    /// <summary>Enters the passcode in the passcode popup and taps Unlock.</summary>
    public async Task UnlockAsync(string passcode)
    {
        await WaitForPage<SecurityPasscodePromptPage>();
        var prompt = await ViewModel<SecurityPasscodePromptPageViewModel>();
        await Do(() =>
        {
            prompt.Passcode.Value = passcode;
            prompt.UnlockCommand.Execute(null);
        });
    }

    /// <summary>
    /// On InAppPurchasePage: buys the monthly subscription with the store paid for this purchase only (the app's
    /// store and the server's receipt check), and ends on MainPage with the app enabled.
    /// </summary>
    public async Task SubscribeAsync()
    {
        var purchase = await ViewModel<InAppPurchasePageViewModel>();
        await Until(() => purchase.InAppPurchasesLoaded);
        var store = (InAppBillingImplementation)CrossInAppBilling.Current;
        StoreReceipts.SetProductPaid("belrato.1month", DateTimeOffset.UtcNow.AddMonths(1));
        store.SetPaid(true);
        try
        {
            await Do(() => purchase.MonthlySubscriptionCommand.Execute(null));
            await WaitForPage<MainPage>();
            var main = await ViewModel<MainPageViewModel>();
            await Until(() => main.IsAppEnabled);
        }
        finally
        {
            store.SetPaid(false);
        }
    }

    /// <summary>Waits until the page the user sees is of that type or within one (the detail of MainPage).</summary>
    public async Task<TPage> WaitForPage<TPage>(int seconds = 60) where TPage : Page
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            var page = await HostPlatform.InvokeAsync(() =>
            {
                Element shown = Shown;
                while (shown != null && shown is not TPage)
                {
                    shown = shown.Parent;
                }

                return (TPage)shown;
            });
            if (page != null)
            {
                return page;
            }

            await Task.Delay(100);
        }

        throw new TimeoutException($"{typeof(TPage).Name} was not shown; the app shows {Shown?.GetType().Name}");
    }

    /// <summary>Waits until the condition, read on the main thread, holds.</summary>
    public static async Task Until(Func<bool> condition, int seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        while (!await HostPlatform.InvokeAsync(condition))
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                throw new TimeoutException("The condition did not come true.");
            }

            await Task.Delay(100);
        }
    }

    /// <summary>What the server holds in one of its collections (users, information, attachments, ...).</summary>
    public JObject ServerHolds(string collection)
    {
        var file = Path.Combine(ServerData, collection + ".json");
        return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
    }

    /// <summary>The server's record of a user, by e-mail (this session's user by default).</summary>
    public JProperty ServerUser(string email = null) =>
        ServerHolds("users").Properties().Single(u => (string)u.Value["Email"] == (email ?? Email));

    private static async Task StopApp()
    {
        // The data services keep their caches in static fields, as a phone keeps them for one user; the app's
        // counts are dropped first, as recounting them fills the records cache again.
        foreach (var cache in (AppIocSetup.Container?.Resolve<IEnumerable<ICachedDataService>>() ?? []).Reverse())
        {
            await cache.ClearCache();
        }

        // A closed app syncs no more: its sync timer and subscriptions would outlive it in this process.
        if (AppIocSetup.Container != null)
        {
            await AppIocSetup.Container.Resolve<ICloudSyncService>().Suspend();
        }

        // The popup stack outlives the app in this process; a closed app shows none.
        await HostPlatform.InvokeAsync(() => PopupNavigation.Instance.PopAllAsync(false));
        HostPlatform.Quit();
        await HostPlatform.Stopped;
    }

    /// <summary>Takes the server off the network, as when the device is offline.</summary>
    public Task StopServerAsync() => server.StopAsync();

    /// <summary>What the device holds in one of its stores under the app data folder (securestorage, preferences).</summary>
    public JObject DeviceHolds(string store)
    {
        var file = Path.Combine(AppData, store + ".json");
        return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
    }

    public async ValueTask DisposeAsync()
    {
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        await StopApp();
        await server.StopAsync();
    }
}
