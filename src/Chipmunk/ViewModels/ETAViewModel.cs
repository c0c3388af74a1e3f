using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// View model for the ETA screen
    /// </summary>
    public class ETAViewModel : PageViewModel
    {
        /// <summary>
        /// Gets or sets the current list of student ETA views
        /// </summary>
        public ObservableCollection<IStudentETA> StudentETAs
        {
            get => Get<ObservableCollection<IStudentETA>>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the error message to show the user if no ETAs are available
        /// </summary>
        public string ErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets whether to show the error message
        /// </summary>
        public bool ShowErrorMessage
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Refresh ETAs is pressed
        /// </summary>
        public ICommand RefreshButtonClicked => new Command(RefreshETAsCommand);

        /// <summary>
        /// Help was clicked
        /// </summary>
        public ICommand Help => new Command(HelpCommand);

        /// <summary>
        /// Gets or sets whether to show the loading indicator on the first load of the page
        /// </summary>
        private bool FirstLoad { get; set; }
        
        /// <summary>
        /// The list view that contains the current ETAs
        /// </summary>
        public ListView? studentEtaListView { get; set; }

        /// <summary>
        /// Instantiate a new ETA page
        /// </summary>
        public ETAViewModel()
        {
            StudentETAs = new();
            // The refresh countdown is hidden while this page is being built.
            ETAProperties.Instance.ShowRefreshCountdown = false;
            ErrorMessage = "";
            ShowErrorMessage = false;
            FirstLoad = true;
        }

        /// <summary>
        /// Run when the page appears to fetch ETAs
        /// </summary>
        public async Task OnAppearing()
        {
            StartCommand();
            try
            {
                XamSettings.SignedIn.Set(true);
                // A fetch happens here only when no ETA refresh task is registered yet, or when
                // this page shows fewer entries than App holds. Otherwise the refresher loop keeps
                // the list current.
                if (!ETARefresher.RefreshTasks.ContainsKey(RefreshPage.ETA) || 
                    StudentETAs.Count < App.studentETAs.Count)
                {
                    IsBusy = true;
                    await GetStudentsETAs();
                }

                // The fetch is registered after the first load and replaces any earlier entry for
                // this page, so the refresher keeps a single task per page.
                ETARefresher.RefreshTasks[RefreshPage.ETA] = GetStudentsETAs;
                ETARefresher.ResumeLoop();                
            }
            catch (Exception x)
            {
                Chipmunk.Utilities.Util.LogError(x);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Refresh the ETAs
        /// </summary>
        async void RefreshETAsCommand()
        {
            StartCommand();
            // A manual refresh goes through ETARefresher rather than calling GetStudentsETAs
            // directly.
            await ETARefresher.Refresh();
            EndCommand();
        }

        /// <summary>
        /// Get updated ETAs from the server
        /// </summary>
        async Task GetStudentsETAs()
        {
            StartCommand();
            try
            {
                // The list is rebuilt from scratch each time, so sorted order and removals come
                // from App alone.
                StudentETAs.Clear();
                // The saved login is tested only when nothing has loaded yet. A failure sends the
                // user to the quick code page.
                if (App.CredentialCheckEnabled && App.studentETAs.Count == 0 && !await Util.TestSavedLogin())
                {
                    await UIUtil.InfoPrompt(Translations.Error, Translations.AnIssueOccuredRetreivingLoginInfo, Translations.Ok);
                    await UIUtil.LaunchPage(new QuickCodePage(), false);
                }

                foreach (IStudentETA e in App.GetSortedETAs())
                {
                    // Each entry receives the list view it is displayed in.
                    e.listView = studentEtaListView;
                    StudentETAs.Add(e);
                }

                if (StudentETAs.Count > 0)
                {
                    ErrorMessage = "";
                    ShowErrorMessage = false;
                    IsBusy = false;
                }
                else if (FirstLoad)
                {
                    IsBusy = true;
                    FirstLoad = false;
                }
                else
                {
                    ErrorMessage = Translations.NoETAsAvailable;
                    ShowErrorMessage = true;
                    IsBusy = false;
                }
            }
            catch (Exception x)
            {
                Chipmunk.Utilities.Util.LogError(x);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Help was clicked
        /// </summary>
        protected async void HelpCommand()
        {
            await Util.LaunchHelp("ETAPage");
        }
    }
}
