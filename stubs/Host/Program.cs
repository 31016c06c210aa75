// Stands in for the Android head of the app, which no machine here runs: starts the platform, creates the app and
// runs its main loop.
using System;
using System.Threading;
using Xamarin.Forms;

namespace MelriZo.Host
{
    public static class Program
    {
        /// <summary>
        /// Starts the app and runs the main loop until the app quits, Ctrl+C is pressed or "quit" is typed; "sleep"
        /// and "resume" send the app to the background and back. Settings (each also an environment variable):
        /// --data (MELRIZO_DATA) the app's data folder, --server (MELRIZO_SERVER, default http://127.0.0.1:5080)
        /// the address of the backend, --user (MELRIZO_USER_EMAIL) the e-mail of the user to sign in as.
        /// </summary>
        public static void Main(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var name = args[i] == "--data" ? "MELRIZO_DATA" : args[i] == "--server" ? "MELRIZO_SERVER" : args[i] == "--user" ? "MELRIZO_USER_EMAIL" : null;
                if (name == null)
                {
                    Console.Error.WriteLine($"unknown option: {args[i]}");
                    return;
                }

                Environment.SetEnvironmentVariable(name, args[i + 1]);
            }

            UseServer(Environment.GetEnvironmentVariable("MELRIZO_SERVER") ?? "http://127.0.0.1:5080");
            HostPlatform.Init();
            HostPlatform.PageShown += page => Console.WriteLine($"page: {page?.GetType().Name}");
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                HostPlatform.Quit();
            };

            Application app = null;
            HostPlatform.InvokeAsync(() => HostPlatform.LoadApplication(app = new App())).Wait();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    switch (line.Trim())
                    {
                        case "quit":
                            HostPlatform.Quit();
                            break;
                        case "sleep":
                            HostPlatform.InvokeAsync(app.SendSleep);
                            break;
                        case "resume":
                            HostPlatform.InvokeAsync(app.SendResume);
                            break;
                    }
                }
            }) { IsBackground = true }.Start();
            HostPlatform.Stopped.Wait();
        }

        /// <summary>Points the app's config address and public files at the given backend.</summary>
        public static void UseServer(string server)
        {
            Environment.SetEnvironmentVariable("MELRIZO_CONFIG_URL", server.TrimEnd('/') + "/api");
            Environment.SetEnvironmentVariable("MELRIZO_FILES_URL", server.TrimEnd('/') + "/public");
        }
    }
}
