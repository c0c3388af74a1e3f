/*
 * Shows the app-wide alert list App.alerts on a page by copying it into a bindable collection,
 * with a no-alerts message when it is empty. On appearing it loads the list when needed, registers
 * GetAlerts as the alerts page's refresh task with ETARefresher and resumes its loop, so later
 * refreshes copy the list again. The refresh button calls ETARefresher.Refresh directly.
 */
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Alert = Chipmunk.Models.Alert;

namespace Chipmunk.ViewModels
{
    public class AlertPageViewModel : PageViewModel
    {
        public ObservableCollection<Alert> Alerts
        {
            get => Get<ObservableCollection<Alert>>();
            set => Set(value);
        }
        public string ErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool ShowErrorMessage
        {
            get => Get<bool>();
            set => Set(value);
        }
        public ICommand RefreshButtonClicked
        {
            get => new Command(RefreshAlertsCommand);
        }
        public ICommand Help
        {
            get => new Command(HelpCommand);
        }

        public AlertPageViewModel()
        {
            Alerts = [];
            ErrorMessage = "";
            ShowErrorMessage = false;
            // The refresh countdown is turned off on the shared ETAProperties instance when this
            // view model is created.
            ETAProperties.Instance.ShowRefreshCountdown = false;
        }
        public async Task OnAppearing()
        {
            StartCommand();
            try
            {
                XamSettings.SignedIn.Set(true);
                // Copies the alerts right away when no alerts task has been registered yet, or
                // when fewer alerts are shown than App.alerts holds. Otherwise the existing copy
                // is kept.
                if (!ETARefresher.RefreshTasks.ContainsKey(RefreshPage.Alerts) || Alerts.Count < App.alerts.Count)
                    await GetAlerts();
                // Registering overwrites any earlier task for this page.
                ETARefresher.RefreshTasks[RefreshPage.Alerts] = GetAlerts;
                ETARefresher.ResumeLoop();
            }
            catch (Exception ex)
            {
                Util.LogError(ex);
            }
            finally
            {
                EndCommand();
            }
        }

        private async Task GetAlerts()
        {
            StartCommand();
            try
            {
                // Rebuilds the collection in place rather than replacing it, so the Alerts
                // instance set in the constructor is kept.
                Alerts.Clear();
                foreach (Alert alert in App.alerts)
                {
                    Alerts.Add(alert);
                }
                if (Alerts.Count > 0)
                {
                    ErrorMessage = "";
                    ShowErrorMessage = false;
                }
                else
                {
                    ErrorMessage = Translations.NoAlertsAvailable;
                    ShowErrorMessage = true;
                }
            }
            catch (Exception e)
            {
                Util.LogError(nameof(GetAlerts), e);
            }
            finally
            {
                EndCommand();
            }
        }

        private async void RefreshAlertsCommand()
        {
            StartCommand();
            await ETARefresher.Refresh();
            EndCommand();
        }
        protected async void HelpCommand()
        {
            await Util.LaunchHelp("AlertsPage");
        }
    }
}
