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
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests;

/// <summary>
/// The stub server on a free loopback port and the real app under the host platform, each with a fresh data folder,
/// as README's commands start them.
/// </summary>
public sealed class AppSession : IAsyncDisposable
{
    private WebApplication server;

    public string ServerUrl { get; private set; }
    public string ServerData { get; } = Directory.CreateTempSubdirectory("melrizo-server").FullName;
    public string AppData { get; } = Directory.CreateTempSubdirectory("melrizo-app").FullName;
    public string Email { get; } = $"user-{Guid.NewGuid():N}@example.org";

    public static async Task<AppSession> Start()
    {
        var session = new AppSession();
        session.server = StubServer.Start(0, session.ServerData, new Dictionary<string, string> { ["Logging:LogLevel:Default"] = "Warning" });
        session.ServerUrl = session.server.Urls.Single();
        Environment.SetEnvironmentVariable("MELRIZO_DATA", session.AppData);
        Environment.SetEnvironmentVariable("MELRIZO_USER_EMAIL", session.Email);
        MelriZo.Host.Program.UseServer(session.ServerUrl);
        HostPlatform.Init();
        await HostPlatform.InvokeAsync(() => HostPlatform.LoadApplication(new MelriZo.App()));
        return session;
    }

    /// <summary>Waits until the app shows a page of that type and its view model.</summary>
    public async Task<TPage> WaitForPage<TPage>(int seconds = 60) where TPage : Page
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            if (await HostPlatform.InvokeAsync(() => HostPlatform.ShownPage) is TPage page)
            {
                return page;
            }

            await Task.Delay(100);
        }

        throw new TimeoutException($"{typeof(TPage).Name} was not shown; the app shows {HostPlatform.ShownPage?.GetType().Name}");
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

    public async ValueTask DisposeAsync()
    {
        // The data services keep their caches in static fields, as a phone keeps them for one user.
        foreach (var cache in AppIocSetup.Container?.Resolve<IEnumerable<ICachedDataService>>() ?? [])
        {
            await cache.ClearCache();
        }

        HostPlatform.Quit();
        await HostPlatform.Stopped;
        await server.StopAsync();
    }
}
