/*
 * Decides when sync passes start, and hands each pass to a freshly resolved ICloudSyncDataService.
 * Start subscribes to the app messages that ask for a sync and starts a first push and pull. Sync
 * starts a pass only when none is in progress and more than 15 seconds have passed since the last
 * one completed; otherwise it arms a one-shot timer to try again. The completion message clears
 * the in-progress flags and the token source. Suspend and Logout undo the subscriptions and the
 * timer.
 */
using Autofac;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BelbeLor.Core.Data.Services
{
    public class CloudSyncService : ICloudSyncService, ILogoutHandler
    {
        readonly IUserDataService userDataService;
        /// <summary>
        /// Belongs to the running pass. It is cancelled when internet access is lost or on Suspend,
        /// and set to null when the pass completes.
        /// </summary>
        CancellationTokenSource cloudSyncCancellationTokenSource;

        bool pushInProgress = false;
        bool pullInProgress = false;
        /// <summary>
        /// Starts at the default DateTime, so the first Sync always passes the 15 second check.
        /// </summary>
        DateTime lastSyncDateTime = new DateTime();
        Timer syncTimer;
        /// <summary>
        /// Ensures only one retry is scheduled at a time. The timer callback clears it before
        /// calling Sync again.
        /// </summary>
        bool timerPending;
        const int SyncDelayMilliseconds = 15000;

        public CloudSyncService(IEnvironmentService environmentService, IUserDataService userDataService)
        {
            this.userDataService = userDataService;
        }

        public bool IsSuspended { get; private set; }

        /// <summary>
        /// Does nothing when there is no current user. Each trigger message asks for a push, a
        /// pull, or both, and the request passes through the same gate in Sync.
        /// </summary>
        public async Task Start(bool delay = false)
        {
            if (userDataService.CurrentUser != null)
            {
                // === Local Data Changed, Push ===
                MessagingCenter.Subscribe<string>(this, "local-data-saved", async (id) =>
                {
                    await Sync(true, false, true);
                });

                // === Cloud Sync Completed ===
                MessagingCenter.Subscribe<ICloudSyncDataService>(this, "cloud-sync-compeleted", (sender) =>
                {
                    lastSyncDateTime = DateTime.Now;
                    pullInProgress = false;
                    pushInProgress = false;
                    cloudSyncCancellationTokenSource = null;
                });

                // === User Registered, Pull ===
                MessagingCenter.Subscribe<string>(this, "registration-successful", async (id) =>
                {
                    await Sync(false, true, true);
                });

                // === Restart Login Sync Message
                //
                //    When QR code is scanned we model it as
                //    a registration sucess with user details,
                //    but if not, then this message is raised
                //    after user synchronisation.
                MessagingCenter.Subscribe<string>(this, "start-cloud-sync", async (id) =>
                {
                    await Sync(false, true, true);
                });

                // Built with no due time, so it stays idle until Sync arms it with Change. Each
                // firing asks for a full push and pull without the delay.
                syncTimer = new Timer(async (object stateInfo) =>
                {
                    timerPending = false;
                    await Sync(true, true, false);
                });

                await Sync(true, true, delay);

                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Lost internet access, cancel any running synchronisation
            if(e.NetworkAccess != NetworkAccess.Internet)
            {
                cloudSyncCancellationTokenSource?.Cancel();
            }
        }

        public async Task Suspend()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            cloudSyncCancellationTokenSource?.Cancel();

            MessagingCenter.Unsubscribe<string>(this, "local-data-saved");
            MessagingCenter.Unsubscribe<ICloudSyncDataService>(this, "cloud-sync-compeleted");
            MessagingCenter.Unsubscribe<string>(this, "registration-successful");
            MessagingCenter.Unsubscribe<string>(this, "start-cloud-sync");

            IsSuspended = true;
            // MinValue lets the next Sync after a resume pass the interval check at once.
            lastSyncDateTime = DateTime.MinValue;
            pullInProgress = false;
            pushInProgress = false;
            cloudSyncCancellationTokenSource = null;
            timerPending = false;

            if (syncTimer != null)
            {
                // The timer is stopped before it is disposed, so no callback is scheduled after
                // Suspend.
                syncTimer.Change(-1, -1);
                syncTimer.Dispose();
                syncTimer = null;
            }

            await Task.CompletedTask;
        }

        async Task Sync(bool pushToCloud, bool pullFromCloud, bool delay = false)
        {
            if (!pushInProgress && !pullInProgress)
            {
                var diff = DateTime.Now.Subtract(lastSyncDateTime);
                // For example, if the last pass completed 10 seconds ago, 10000 is not above
                // 15000, so no pass starts and the retry timer is armed instead.
                if (diff.TotalMilliseconds > SyncDelayMilliseconds)
                {

                    pushInProgress = pushToCloud;
                    pullInProgress = pullFromCloud;

                    var cloudSyncDataService = AppIocSetup.Container.Resolve<ICloudSyncDataService>();
                    cloudSyncCancellationTokenSource = new CancellationTokenSource();
                    var token = cloudSyncCancellationTokenSource.Token;
                    // The pass is not awaited, so completion is tracked by the message, not by
                    // this call.
                    cloudSyncDataService.RunSync(pushToCloud, pullFromCloud, delay, token);
                    return;
                }
            }

            if (!timerPending)
            {
                timerPending = true;
                // A period of -1 makes the timer fire once, 15 seconds from now.
                syncTimer?.Change(SyncDelayMilliseconds, -1);
            }
        }

        /// <summary>
        /// Clears every registered cached data service, then suspends syncing. Any exception is
        /// tracked rather than passed to the caller.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                // Clear cached content
                var cachedDataServices = AppIocSetup.Container.Resolve<IEnumerable<ICachedDataService>>();
                foreach(var dataService in cachedDataServices)
                {
                    await dataService.ClearCache();
                }

                await Suspend();
            }
            catch(Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
