// Stands in for the Android head of the app, which no machine here runs: starts the platform and runs its main loop.
using System;
using System.Threading;

namespace MelriZo.Host
{
    public static class Program
    {
        /// <summary>Runs the main loop until the app quits, Ctrl+C is pressed or "quit" is typed.</summary>
        public static void Main(string[] args)
        {
            HostPlatform.Init();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                HostPlatform.Quit();
            };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        HostPlatform.Quit();
                    }
                }
            }) { IsBackground = true }.Start();
            HostPlatform.Stopped.Wait();
        }
    }
}
