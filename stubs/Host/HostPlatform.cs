// Stands in for the Xamarin.Forms Android platform, which no machine here runs: a main thread with its message loop,
// the platform services, the pages shown and the answers to alerts, with no renderer (nothing is drawn).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MelriZo.Host
{
    /// <summary>
    /// The Xamarin.Forms platform of this machine: a main thread running a message loop, the platform services,
    /// the pages shown by the loaded application, and the answers given to its alerts and action sheets.
    /// </summary>
    public static class HostPlatform
    {
        private static readonly object Gate = new object();
        private static readonly object Subscriber = new object();
        private static readonly List<Page> Shown = new List<Page>();
        private static readonly ConcurrentQueue<Uri> Opened = new ConcurrentQueue<Uri>();
        private static MainLoop loop;
        private static bool registered;
        private static Application application;

        /// <summary>Answers an alert (true for its accept button); by default the user dismisses it.</summary>
        public static Func<AlertArguments, bool> AnswerAlert = args => false;

        /// <summary>Answers an action sheet with the button chosen; by default the user dismisses it.</summary>
        public static Func<ActionSheetArguments, string> AnswerActionSheet = args => args.Cancel;

        /// <summary>Raised on the main thread when another page comes to the top.</summary>
        public static event Action<Page> PageShown;

        /// <summary>Raised with an error that a message on the main thread let through.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>The page on top of what the loaded application shows.</summary>
        public static Page ShownPage => Shown.LastOrDefault();

        /// <summary>The addresses the application asked the phone to open.</summary>
        public static IReadOnlyCollection<Uri> OpenedUris => Opened;

        /// <summary>Completes when the main loop has stopped.</summary>
        public static Task Stopped => loop.Stopped;

        internal static string DataFolder => Environment.GetEnvironmentVariable("MELRIZO_DATA") is string folder && folder.Length > 0
            ? folder
            : Path.Combine(Directory.GetCurrentDirectory(), "melrizo-data");

        /// <summary>Starts the main thread (again, once it has stopped) and sets Xamarin.Forms' platform.</summary>
        public static void Init()
        {
            lock (Gate)
            {
                if (loop != null && !loop.Stopped.IsCompleted)
                {
                    return;
                }

                if (loop != null)
                {
                    // A phone starts an app in a new process: the messages the last app subscribed to end with it.
                    typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                    registered = false;
                }

                LoadAppAssemblies();
                loop = new MainLoop(AfterMessage);
                Device.PlatformServices = new PlatformServices(loop);
                // An animation the last app left running stopped with its loop: the new app ticks on a ticker of its own.
                Ticker.SetDefault(new LoopTicker());
                // The pages of the last app went with it: they hear no Disappearing from the new one.
                Shown.Clear();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                if (!registered)
                {
                    registered = true;
                    DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var answer = AnswerAlert(args);
                            Console.WriteLine($"alert: {args.Title}: {args.Message} [{args.Accept}|{args.Cancel}] -> {(answer ? args.Accept : args.Cancel)}");
                            args.SetResult(answer);
                        }));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) =>
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var answer = AnswerActionSheet(args);
                            var buttons = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Append(args.Cancel).Where(b => b != null);
                            Console.WriteLine($"action sheet: {args.Title} [{string.Join("|", buttons)}] -> {answer}");
                            args.SetResult(answer);
                        }));
                }
            }
        }

        /// <summary>Stops the main loop once the messages already posted have run.</summary>
        public static void Quit() => loop?.Stop();

        public static Task InvokeAsync(Action action) => Device.InvokeOnMainThreadAsync(action);

        public static Task<T> InvokeAsync<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func);

        public static Task InvokeAsync(Func<Task> func) => Device.InvokeOnMainThreadAsync(func);

        public static Task<T> InvokeAsync<T>(Func<Task<T>> func) => Device.InvokeOnMainThreadAsync(func);

        /// <summary>Shows the application's pages from now on and sends it Start. Call on the main thread.</summary>
        public static void LoadApplication(Application app)
        {
            application = app;
            app.SendStart();
        }

        internal static void OpenUri(Uri uri)
        {
            Opened.Enqueue(uri);
            Console.WriteLine($"open: {uri}");
        }

        internal static void Report(Exception error)
        {
            Console.Error.WriteLine($"unhandled: {error}");
            UnhandledException?.Invoke(error);
        }

        // As a renderer would: pages on screen get the platform and hear Appearing, those that leave hear Disappearing.
        private static void AfterMessage()
        {
            while (application != null)
            {
                var now = new List<Page>();
                var main = application.MainPage;
                for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = Inner(page))
                {
                    now.Add(page);
                }

                if (now.SequenceEqual(Shown))
                {
                    return;
                }

                var gone = Shown.Where(page => !now.Contains(page)).Reverse().ToList();
                Shown.Clear();
                Shown.AddRange(now);
                gone.ForEach(page => page.SendDisappearing());
                now.ForEach(Enable);
                now.ForEach(page => page.SendAppearing());
                PageShown?.Invoke(now.LastOrDefault());
            }
        }

        private static Page Inner(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    return flyout.Detail;
                case IPageContainer<Page> container:
                    return container.CurrentPage;
                default:
                    return null;
            }
        }

        private static void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
            {
                Enable(child);
            }
        }

        // A phone loads the whole app at start, so DependencyService and XAML find every type in it.
        private static void LoadAppAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                using (var pe = new PEReader(File.OpenRead(file)))
                {
                    if (!pe.HasMetadata)
                    {
                        continue;
                    }

                    var reader = pe.GetMetadataReader();
                    if (!reader.IsAssembly || !reader.AssemblyReferences.Any(r => reader.GetString(reader.GetAssemblyReference(r).Name) == "Xamarin.Forms.Core"))
                    {
                        continue;
                    }
                }

                Assembly.Load(AssemblyName.GetAssemblyName(file));
            }
        }
    }
}
