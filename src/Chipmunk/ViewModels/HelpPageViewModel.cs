/*
 * Builds the list of help entries for the page that opened the help view, and offers commands to
 * open feedback or close the view. The constructor stores the calling page name and custom
 * message. On the first OnAppearing only, the name may be replaced with the page shown in the
 * selected tab, and the student-editing flag is worked out for the student management page.
 * LoadHelp then fills HelpMessages with page-specific entries followed by two general ones and
 * clears FirstLoad, so later appearances keep the list. Navigation must be assigned before
 * OnAppearing resolves a tabbed name or CloseCommand runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.ViewModels;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace Chipmunk.ViewModels
{
    class HelpPageViewModel : PageViewModel
    {
        /// <summary>
        /// Gets or sets the navigation.
        /// </summary>
        /// <value>The navigation.</value>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Gets the send feedback command.
        /// </summary>
        /// <value>The send feedback command.</value>
        public ICommand SendFeedback
        {
            // Each read of the property creates a new Command wrapping the method, so a binding
            // keeps whichever instance it read.
            get { return new Command(SendFeedbackCommand); }
        }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public ICommand Close
        {
            get { return new Command(CloseCommand); }
        }

        /// <summary>
        /// Gets or sets the current page that launched the help window.
        /// </summary>
        /// <value>The name of the page.</value>
        public string PageName
        {
            get { return Get<string>("PageName"); }
            set { Set(value, "PageName"); }
        }

        /// <summary>
        /// Gets or sets the help messages.
        /// </summary>
        /// <value>The help messages.</value>
        public ObservableCollection<MessageItem> HelpMessages
        {
            // The constructor creates this collection once, and LoadHelp clears and refills that
            // same instance rather than replacing it.
            get { return Get<ObservableCollection<MessageItem>>("HelpMessages"); }
            set { Set(value, "HelpMessages"); }
        }

        /// <summary>
        /// Gets or sets the custom help message for the current page.
        /// </summary>
        /// <value>The custom help message.</value>
        public string CustomHelpMessage
        {
            // Becomes the body of the first general entry, which LoadHelp appends after the
            // page-specific entries for every page.
            get { return Get<string>("CustomHelpMessage"); }
            set { Set(value, "CustomHelpMessage"); }
        }

        /// <summary>
        /// Gets or sets whether the user can add, edit, and deactivate students.
        /// </summary>
        /// <value><c>true</c> if this instance can change students; otherwise, <c>false</c>.</value>
        public bool CanChangeStudents
        {
            // Set only when PageName is ManageStudentsPage; for any other page it keeps the false
            // given by the constructor.
            get { return Get<bool>("CanChangeStudents"); }
            set { Set(value, "CanChangeStudents"); }
        }

        /// <summary>
        /// Gets or sets whether the page is loaded for the first time.
        /// </summary>
        /// <value><c>true</c> if first load; otherwise, <c>false</c>.</value>
        private bool FirstLoad { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="HelpPageViewModel" /> class.
        /// </summary>
        /// <param name="currentPage">The current page.</param>
        /// <param name="customMessage">The custom message.</param>
        public HelpPageViewModel(string currentPage, string customMessage)
        {
            // Created first because LoadHelp calls Clear and Add on it without checking for null.
            HelpMessages = new ObservableCollection<MessageItem>();
            PageName = currentPage;
            CustomHelpMessage = customMessage;
            CanChangeStudents = false;
            // Starts true so the first OnAppearing builds the list.
            FirstLoad = true;
        }

        /// <summary>
        /// Occurs when the page appears.
        /// </summary>
        public async void OnAppearing()
        {
            // Later appearances skip everything, so both the list and any resolved PageName stay
            // as they were first built.
            if (FirstLoad)
            {
                // When the caller passes the container name, the real name comes from the page on
                // top of the selected tab. For example, a root TabbedPage whose current tab is a
                // NavigationPage showing SettingsPage gives PageName "SettingsPage", since
                // GetType().Name is the class name without its namespace.
                if (PageName == "HamburgerMenu")
                {
                    TabbedPage hamburgerPage = Navigation.NavigationStack.First() as TabbedPage;
                    // If the root is not a TabbedPage, or the tab is not a NavigationPage,
                    // PageName stays "HamburgerMenu". That matches no case in LoadHelp, so only
                    // the two general entries are shown.
                    if (hamburgerPage != null)
                    {
                        NavigationPage tempPage = hamburgerPage.CurrentPage as NavigationPage;
                        if (tempPage != null)
                        {
                            Page currentPage = tempPage.CurrentPage;

                            if (currentPage != null)
                            {
                                PageName = currentPage.GetType().Name;
                            }
                        }
                    }
                }

                if (PageName == "ManageStudentsPage")
                {
                    try
                    {
                        // Reads the stored login method synchronously by running the async call on
                        // a thread-pool task and blocking until it returns.
                        string loginMethod = Task.Run<string>(() => SecureStorage.GetAsync("LoginMethod")).GetAwaiter().GetResult();
                        // Editing is allowed only when all three hold: the login method is not
                        // "AzureADSSO" (a missing value counts as not), contacts login is off, and
                        // adding is allowed. Example: no stored method, LoginUseBPProContacts
                        // false and AllowAddStudent true gives true. The same values with
                        // "AzureADSSO" stored give false.
                        CanChangeStudents = (String.IsNullOrEmpty(loginMethod) || loginMethod != "AzureADSSO")
                                            && !XamSettings.LoginUseBPProContacts
                                            && XamSettings.AllowAddStudent;
                    }
                    catch (Exception)
                    {
                        // If reading secure storage throws, only AllowAddStudent decides, and both
                        // the login method and the contacts setting are ignored.
                        CanChangeStudents = XamSettings.AllowAddStudent;
                    }
                }

                // Called after PageName and CanChangeStudents are settled, because the switch
                // below reads both.
                LoadHelp();
            }
        }

        /// <summary>
        /// Loads the help text for the current page.
        /// </summary>
        protected void LoadHelp()
        {
            // Clearing first means a repeat call replaces the entries instead of adding
            // duplicates.
            HelpMessages.Clear();

            // Cases are exact, case-sensitive page class names; a name with no case adds nothing
            // here and falls through to the general entries.
            switch (PageName)
            {
                case "AddStudentPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpAdd1Heading, Translations.HelpAdd1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpAdd2Heading, Translations.HelpAdd2Body));
                    break;

                case "AlertsPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpAlert1Heading, Translations.HelpAlert1Body));
                    break;

                case "ChooseRadiusPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpEdit1Heading, Translations.HelpEdit1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpEdit2Heading, Translations.HelpEdit2Body));
                    break;

                case "CreateAccountPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpCreate1Heading, Translations.HelpCreate1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpCreate2Heading, Translations.HelpCreate2Body));
                    break;

                case "ETAPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpETA1Heading, Translations.HelpETA1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpETA2Heading, Translations.HelpETA2Body));
                    break;

                case "LoginPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpLogin1Heading, Translations.HelpLogin1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpLogin2Heading, Translations.HelpLogin2Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpLogin3Heading, Translations.HelpLogin3Body));
                    break;

                case "ManageStudentsPage":
                    // The manage entry appears only when students cannot be changed; when they
                    // can, the page shows just the two general entries.
                    if (!CanChangeStudents)
                    {
                        HelpMessages.Add(new MessageItem(Translations.HelpManage1Heading, Translations.HelpManage1Body));
                    }
                    break;

                case "MapPage":
                    // The first map entry is added only when ShowBus is off, so the map page gets
                    // three specific entries or two.
                    if (!XamSettings.ShowBus)
                    {
                        HelpMessages.Add(new MessageItem(Translations.HelpMap1Heading, Translations.HelpMap1Body));
                    }
                    HelpMessages.Add(new MessageItem(Translations.HelpMap2Heading, Translations.HelpMap2Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpMap3Heading, Translations.HelpMap3Body));
                    break;

                case "PasswordResetPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpReset1Heading, Translations.HelpReset1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpReset2Heading, Translations.HelpReset2Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpReset3Heading, Translations.HelpReset3Body));
                    break;

                case "QuickCodePage":
                    HelpMessages.Add(new MessageItem(Translations.HelpQuick1Heading, Translations.HelpQuick1Body));
                    break;

                case "SendVerificationCodePage":
                    HelpMessages.Add(new MessageItem(Translations.HelpSend1Heading, Translations.HelpSend1Body));
                    break;

                case "SettingsPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpSettings1Heading, Translations.HelpSettings1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpSettings2Heading, Translations.HelpSettings2Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpSettings3Heading, Translations.HelpSettings3Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpSettings4Heading, Translations.HelpSettings4Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpSettings5Heading, Translations.HelpSettings5Body));
                    break;

                case "StudentInfoPage":
                    HelpMessages.Add(new MessageItem(Translations.HelpInfo1Heading, Translations.HelpInfo1Body));
                    HelpMessages.Add(new MessageItem(Translations.HelpInfo2Heading, Translations.HelpInfo2Body));
                    // The scans entry is inserted between the second and fourth info entries only
                    // when scans are shown, which keeps the numbered order either way.
                    if (XamSettings.ShowStudentScans)
                    {
                        HelpMessages.Add(new MessageItem(Translations.HelpInfo3Heading, Translations.HelpInfo3Body));
                    }
                    HelpMessages.Add(new MessageItem(Translations.HelpInfo4Heading, Translations.HelpInfo4Body));
                    break;

                case "TermsOfUsePage":
                    HelpMessages.Add(new MessageItem(Translations.HelpTerms1Heading, Translations.HelpTerms1Body));
                    break;
            }

            // Every page, known or not, ends with these two entries, the first using the caller's
            // custom message as its body.
            HelpMessages.Add(new MessageItem(Translations.HelpGeneral1Heading, CustomHelpMessage));
            HelpMessages.Add(new MessageItem(Translations.HelpGeneral2Heading, Translations.HelpGeneral2Body));

            // Marks the list as built, so later OnAppearing calls return without reloading.
            FirstLoad = false;
        }

        /// <summary>
        /// Sends a user query.
        /// </summary>
        protected async void SendFeedbackCommand()
        {
            // Passes the current PageName, which may be the name resolved from the tabbed root
            // rather than the one given to the constructor.
            await UIUtil.LaunchPage(new FeedbackPage(PageName), false);
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        protected void CloseCommand()
        {
            // Pops the top page of this view's navigation stack; the returned task is not awaited,
            // so the command returns before the pop completes.
            Navigation.PopAsync();
        }
    }
}
