/*
 * Runs a countdown loop that ticks once a second. When App.nextAutoUpdate has passed, it checks
 * the internet connection and sign-in setup, fetches ETAs and then runs every registered refresh
 * callback. StartLoop, PauseLoop, ResumeLoop and KillLoop only set static flags, and the loop
 * reads those flags between ticks; LoopNumber makes an older loop exit once a newer one starts.
 * TestSetup sets SetupOK only when every check passes. A failed check pauses the loop and may open
 * the QuickCodePage sign-in page. Each successful fetch moves App.nextAutoUpdate forward by one
 * refresh interval.
 */
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Utilities;
using Microsoft.Maui.Controls;

namespace Chipmunk.ETA
{
    public static class ETARefresher
    {
        /// <summary>
        /// True while a loop is meant to run. While it is set, StartLoop won't start a second loop.
        /// </summary>
        private static bool LoopRunning = false;
        /// <summary>
        /// While set, the loop keeps ticking but neither updates the countdown nor refreshes.
        /// </summary>
        private static bool LoopPaused = false;
        /// <summary>Counts the loops started; only the newest one keeps running.</summary>
        private static int LoopNumber = 0;
        /// <summary>
        /// Created lazily by RefreshTasks.
        /// </summary>
        private static Dictionary<RefreshPage, Func<Task>> refreshTasks;

        /// <summary>
        /// Set by TestSetup when every check passes and cleared when fetching ETAs throws. While it
        /// is false, Refresh runs TestSetup before fetching.
        /// </summary>
        private static bool SetupOK = false;

        private static string RefreshCountdown
        {
            get => ETAProperties.Instance.RefreshCountdown;
            set => ETAProperties.Instance.RefreshCountdown = value;
        }

        private static bool ShowRefreshCountdown
        {
            get => ETAProperties.Instance.ShowRefreshCountdown;
            set => ETAProperties.Instance.ShowRefreshCountdown = value;
        }

        /// <summary>
        /// Callbacks are keyed by RefreshPage, so each key holds at most one. They run after each
        /// Refresh that has internet and passes the setup check, even when the fetch itself failed.
        /// </summary>
        public static Dictionary<RefreshPage, Func<Task>> RefreshTasks
        {
            get
            {
                if (refreshTasks == null)
                    refreshTasks = new Dictionary<RefreshPage, Func<Task>>();
                return refreshTasks;
            }
        }

        /// <summary>
        /// Reads the auto-refresh setting into ShowRefreshCountdown, and when the setting is off no
        /// loop starts. RefreshLoop is not awaited, so this returns at the loop's first await.
        /// </summary>
        public static void StartLoop()
        {
            if (LoopRunning) return;

            ShowRefreshCountdown = (bool)XamSettings.AutoRefreshEnabled;
            if (!ShowRefreshCountdown)
            {
                LoopRunning = false;
            }
            else
            {
                LoopRunning = true;
                RefreshLoop();
            }

        }

        /// <summary>
        /// Does nothing when no loop is running.
        /// </summary>
        public static void PauseLoop()
        {
            if (LoopRunning == false) return;

            LoopPaused = true;
        }

        /// <summary>
        /// Rereads the auto-refresh setting on every call, so turning it off ends a running loop at
        /// its next tick. Otherwise it starts a loop if none runs and clears the pause.
        /// </summary>
        public static void ResumeLoop()
        {
            ShowRefreshCountdown = (bool)XamSettings.AutoRefreshEnabled;

            if (!ShowRefreshCountdown)
            {
                LoopRunning = false;
                return;
            }

            if (LoopRunning == false)
            {
                StartLoop();

            }
            LoopPaused = false;
        }

        public static void KillLoop()
        {
            // The loop notices this only at its next one-second tick and then exits, even when a
            // new loop was started in the meantime.
            LoopRunning = false;
            LoopPaused = false;
        }

        /// <summary>
        /// Errors from any step, including the refresh callbacks, are logged here and not rethrown.
        /// </summary>
        public static async Task Refresh()
        {
            try
            {
                // Called first, so a manual refresh also starts or unpauses the countdown loop.
                ResumeLoop();

                if (!await Util.HasInternet())
                {
                    PauseLoop();
                    // DisplayAlert is not awaited, so Refresh returns while the alert is still
                    // open.
                    Application.Current?.MainPage?.DisplayAlert(Translations.Error, Translations.NoInternetConnection, Translations.Ok);
                }
                else
                {
                    if (!SetupOK)
                        await TestSetup();
                    // A failed check has paused the loop and opened the sign-in page.
                    if (!SetupOK)
                        return;

                    try
                    {
                        // If this throws, nextAutoUpdate is not moved, so the loop refreshes again
                        // on the next tick.
                        await UpdateETAList();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("UpdateETAList", ex);
                        // Marks setup as unchecked and rechecks it at once, so an invalid sign-in
                        // leads to the sign-in page. The callbacks below still run.
                        SetupOK = false;
                        await TestSetup();
                    }

                    // Starts every registered callback together and waits for all of them. An
                    // exception from any of them reaches the outer catch.
                    await Task.WhenAll(RefreshTasks.Select(async (pair) => await pair.Value()));

                }

            }
            catch (Exception ex)
            {
                Util.LogError(ex);
            }
        }

        private static async Task UpdateETAList()
        {
            await ETARetriever.RetrieveETAs();

            // The next update is due one refresh interval after the fetch ends. For example, with
            // a 30-second rate and a fetch ending at time t, the countdown next reaches 0 at t +
            // 30 s.
            App.nextAutoUpdate = DateTime.Now + XamSettings.RefreshRate;
        }


        /// <summary>
        /// Runs as async void, so StartLoop does not wait for it.
        /// </summary>
        private static async void RefreshLoop()
        {
            // Claims a new number. An older loop sees the mismatch at its next check and exits.
            int loopNumber = ++LoopNumber;

            // MinValue makes the first tick refresh at once.
            if (App.nextAutoUpdate == DateTime.MinValue)
            {
                App.nextAutoUpdate = DateTime.Now;
            }

            // Ends when auto refresh is off, the loop is killed or replaced by a newer one, or the
            // user is signed out.
            while (ShowRefreshCountdown && LoopRunning && loopNumber == LoopNumber && (bool)XamSettings.SignedIn)
            {
                if (!LoopPaused)
                {
                    // Seconds left, floored at 0 and shown with no decimals. For example, 12.6 s
                    // left shows as "13".
                    double refreshCountdown = Math.Max((App.nextAutoUpdate - DateTime.Now).TotalSeconds, 0);
                    RefreshCountdown = refreshCountdown.ToString("N0");

                    // The refresh is awaited, so ticks stop until it finishes and no second
                    // refresh from this loop can overlap it.
                    if (refreshCountdown <= 0)
                    {
                        //we need to get more stop & time info from server
                        await Refresh();
                        // Shows 0 right after the refresh, and the next tick shows the new time
                        // left.
                        refreshCountdown = 0;
                        RefreshCountdown = refreshCountdown.ToString("N0");

                    }
                }

                // One tick a second. The while condition and the pause flag are checked only
                // between ticks.
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

        }

        //ALL OF THIS ASSUMES APP START AND LOGIN
        public static async Task TestSetup()
        {

            // The checks run in order: internet first, then the saved login, then, when the token
            // is older than 30 seconds, endpoint reachability within 5 seconds and the saved login
            // itself. Any failure pauses the loop and returns with SetupOK left unchanged.
            if (!await Util.HasInternet())
            {
                ETARefresher.PauseLoop();
                Application.Current?.MainPage?.DisplayAlert(Translations.Error, Translations.NoInternetConnection, Translations.Ok);

                return;
            }

            if (!await Util.HasSavedLogin())
            {
                ETARefresher.PauseLoop();
                await UIUtil.LaunchPage(new NavigationPage(new QuickCodePage()), true);
                return;
            }

            // A token 30 seconds old or younger skips the network checks. For example, a token 10
            // seconds old goes straight to SetupOK.
            if (OAuth2.TokenAge > TimeSpan.FromSeconds(30))
            {

                if (!await Util.TestEndpoint(TimeSpan.FromMilliseconds(5000)))
                {
                    ETARefresher.PauseLoop();
                    await UIUtil.LaunchPage(new NavigationPage(new QuickCodePage()), true);
                    return;
                }
                else
                {
                    if (!await Util.TestSavedLogin())
                    {
                        ETARefresher.PauseLoop();
                        await UIUtil.LaunchPage(new NavigationPage(new QuickCodePage()), true);
                        return;
                    }
                }
            }
            // Reached only when no check failed.
            SetupOK = true;
        }


    }

}
