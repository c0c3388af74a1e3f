/*
 * Backs the student management page: it loads the account's students into an observable list, lets
 * the user add or remove them, and decides whether adding is allowed. The page calls OnAppearing,
 * which checks connectivity and the saved login, then reloads through LoadStudents only when the
 * list was never loaded, is empty, or is more than five minutes old. LoadStudents fills Students
 * either from fixed demo records or from the BPInfo service, records the first child's subscriber
 * GUID, and finishes by recomputing the add-student warnings. Removal calls the service, reloads,
 * refreshes ETAs and realigns tracker settings, then clears StudentsLoaded so the next appearance
 * reloads.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using OneSignalSDK.DotNet;
using Student = Chipmunk.Models.Student;

namespace Chipmunk.ViewModels;

public class ManageStudentsViewModel : PageViewModel
{
    public INavigation Navigation { get; set; }

    /// <summary>
    /// Each read of these properties builds a new Command; AddStudent and Help take no parameter,
    /// while OnRemove expects the Student bound from the list item.
    /// </summary>
    public ICommand AddStudent => new Command(AddStudentCommand);
    public ICommand Help => new Command(HelpCommand);
    public ICommand OnRemove => new Command<Student>(RemoveCommand);

    /// <summary>
    /// LoadStudents clears and refills this same collection instance rather than assigning a new
    /// one.
    /// </summary>
    public ObservableCollection<Student> Students { get => Get<ObservableCollection<Student>>(); set => Set(value); }
    /// <summary>
    /// Cleared by InvalidateStudentList and after every remove attempt, so the next OnAppearing
    /// reloads regardless of the five-minute window.
    /// </summary>
    private bool StudentsLoaded = false;

    /// <summary>
    /// Plain auto-property with no change notification; it is set once in the constructor from
    /// CanChangeStudents and decides which warning UpdateAddStudentWarnings may show.
    /// </summary>
    public bool ShowAddStudentButton { get; set; }

    /// <summary>
    /// Starts at MinValue so the age test in OnAppearing treats a fresh instance as stale.
    /// </summary>
    private DateTime LastStudentRefresh = DateTime.MinValue;
    private bool CanChangeStudents { get; set; }

    /// <summary>
    /// Raw service records kept alongside Students; after sorting, the first entry supplies the
    /// stored subscriber GUID.
    /// </summary>
    private List<SubscriberChild> subscriberChildren { get; set; }

    /// <summary>
    /// The two warning flags are never both true: one is for when students are listed but cannot be
    /// added, the other for when the list is empty and adding is disabled.
    /// </summary>
    public bool ShowAddStudentWarning { get => Get<bool>(); set => Set(value); }
    public string AddStudentWarning { get => Get<string>(); set => Set(value); }
    public bool ShowAddStudentWarningNoStudents { get => Get<bool>(); set => Set(value); }
    public string AddStudentWarningNoStudents { get => Get<string>(); set => Set(value); }

    public ManageStudentsViewModel()
    {
        Students = new ObservableCollection<Student>();
        // Constructors cannot await, so the secure-storage read runs on the thread pool and the
        // constructor blocks on its result.
        string? loginMethod = Task.Run(() => SecureStorage.GetAsync("LoginMethod")).GetAwaiter().GetResult();
        // Students can be changed only when the login method is not "AzureADSSO" (a missing value
        // counts as not SSO), contacts login is off, and adding is allowed; for example an SSO
        // login yields false whatever the other settings are.
        CanChangeStudents = (string.IsNullOrEmpty(loginMethod) || loginMethod != "AzureADSSO") && !XamSettings.LoginUseBPProContacts && XamSettings.AllowAddStudent;
        ShowAddStudentButton = CanChangeStudents;
        ShowAddStudentWarning = ShowAddStudentWarningNoStudents = false;
        // Warning texts stay empty when adding is allowed, since the warnings are then never
        // shown.
        AddStudentWarning = (ShowAddStudentButton)? "" : Translations.AddStudentDisabledWarning;
        AddStudentWarningNoStudents = (ShowAddStudentButton) ? "" : Translations.AddStudentDisabledWarningNoStudents;
    }

    /// <summary>
    /// Forces the next OnAppearing to reload even if the list is recent and non-empty.
    /// </summary>
    public void InvalidateStudentList()
    {
        StudentsLoaded = false;
    }

    public async Task OnAppearing()
    {
        // Without internet the prompt is shown and the current list and flags are left untouched.
        if (!await Util.HasInternet())
        {
            await UIUtil.InfoPrompt(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
            return;
        }

        // Reload when never loaded, when empty, or when the last refresh is over five minutes old;
        // a list refreshed four minutes ago is reused, one refreshed six minutes ago is reloaded.
        bool reloadNeeded = !StudentsLoaded || Students.Count == 0 || LastStudentRefresh < DateTime.Now - TimeSpan.FromMinutes(5);
        if (reloadNeeded)
        {
            // The saved login is tested only before a reload; on failure the user is sent to the
            // quick code page and nothing is loaded.
            bool loginStillValid = await Util.TestSavedLogin();
            if (!loginStillValid)
            {
                //start portal login process since token refresh failed
                await UIUtil.InfoPrompt(Translations.Error, Translations.AnIssueOccuredRetreivingLoginInfo, Translations.Ok);
                await UIUtil.LaunchPage(new QuickCodePage());
                return;
            }
            XamSettings.SignedIn.Set(true);

            await LoadStudents();
            // The timestamp and flag are set once LoadStudents returns, including after it caught
            // an error and showed an alert.
            LastStudentRefresh = DateTime.Now;
            StudentsLoaded = true;
        }
        else
        {
            XamSettings.SignedIn.Set(true);
        }
    }

    /// <summary>
    /// Runs inside StartCommand/EndCommand; errors are reported by alert and not rethrown, so
    /// callers continue after a failure.
    /// </summary>
    private async Task LoadStudents()
    {
        StartCommand();
        try
        {
            Students.Clear();
            subscriberChildren = new List<SubscriberChild>();
            // Demo mode skips the service and builds three fixed children; the quick code "Demo"
            // (any letter case) selects one family, any other code selects the second.
            if ((bool)XamSettings.DemoMode)
            {
                if (XamSettings.QuickCode.Value.Equals("Demo", StringComparison.OrdinalIgnoreCase))
                {
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Rebecca", Grade = "10", School = "Central High School", District = "Lakeshore Unified", StudentID = "532576293"});
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Nick", Grade = "8", School = "Southwood Middle School", District = "Lakeshore Unified", StudentID = "7348576293"});
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"), LastName = "Smith", FirstName = "Albert", Grade = "5", School = "West Heights Elementary", District = "Lakeshore Unified", StudentID = "3523598345"});
                }
                else
                {
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Noah", Grade = "10", School = "Sunset Hills Senior High School", District = "Riverbend Education Authority", StudentID = "532576293"});
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Lucas", Grade = "8", School = "Westland Middle School", District = "Riverbend Education Authority", StudentID = "7348576293"});
                    subscriberChildren.Add(new SubscriberChild
                        {StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"), LastName = "Jones", FirstName = "Olivia", Grade = "5", School = "Oakcrest Elementary School", District = "Riverbend Education Authority", StudentID = "3523598345"});
                }
                foreach (SubscriberChild sc in subscriberChildren)
                {
                    // Demo students are always created with true as the second argument,
                    // regardless of CanChangeStudents.
                    Students.Add(new Student(sc, true));
                }
            }
            else
            {
                subscriberChildren = await App.BPInfoService.GetStudents();
                // Sorted by ascending birth date, so the earliest-born child comes first and
                // becomes subscriberChildren[0].
                subscriberChildren.Sort((a, b) => a.BirthDate.CompareTo(b.BirthDate));

                foreach (SubscriberChild sc in subscriberChildren)
                {
                    Students.Add(new Student(sc, CanChangeStudents));
                }

                // An empty result leaves the stored SubscriberGuid and the OneSignal tag as they
                // were.
                if (subscriberChildren.Count >= 1)
                {
                    // The tag is written only when OneSignal is initialized and the stored GUID
                    // differs from the first child's, so unchanged accounts do not retag on every
                    // load.
                    if ((bool)XamSettings.OneSignalInitialized && XamSettings.SubscriberGuid != subscriberChildren[0].SubscriberGuid)
                    {
                        // For App Publishing: Limiting the number of tags is a best practice to avoid reaching OneSignal's limit of unique tags per app (which is 2500). 
                        // It would need to be confirmed that the client will not post more than 2,500 unique SubscriberGuids and that this limit is a fairly finite set.
                        OneSignal.User.AddTag(Constants.OneSignalTag_SubscriberGuid, subscriberChildren[0].SubscriberGuid.ToString());
                    }
                    // Saved whenever at least one child was returned, whether or not the tag was
                    // written.
                    XamSettings.SubscriberGuid.Set(subscriberChildren[0].SubscriberGuid);
                }
            }
        }
        catch (OauthException oe)
        {
            // An OAuth failure means the stored login cannot be used, so after the alert the user
            // is sent back to the quick code page.
            Util.LogError("LoadStudents() OAuthException", oe);
            await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.AnIssueOccuredRetreivingLoginInfo, Translations.Ok);
            await UIUtil.LaunchPage(new QuickCodePage());
            return;
        }
        catch (Exception ex)
        {
            // Any other error shows its raw message; Students holds whatever was added before the
            // failure, since it was cleared first.
            await Application.Current.MainPage.DisplayAlert(Translations.Error, ex.Message, Translations.Ok);
            return;
        }
        finally
        {
            // Runs after success and both error paths, so the warning flags always match the final
            // Students count.
            UpdateAddStudentWarnings();
            EndCommand();
        }
    }

    /// <summary>
    /// async void because it is bound to a Command; the add page receives this view model.
    /// </summary>
    protected async void AddStudentCommand()
    {
        if (!await Util.HasInternet())
        {
            await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
            return;
        }
        await UIUtil.LaunchPage(new AddStudentPage(this));
    }

    protected async void RemoveCommand(Student student)
    {
        // Connectivity is checked once before the confirmation dialog and again after it.
        if (!await Util.HasInternet())
        {
            await UIUtil.InfoPrompt(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
            return;
        }
        var yes = await Application.Current.MainPage.DisplayAlert(Translations.RemoveStudent, Translations.RemoveStudentConfirm, Translations.Ok, Translations.Cancel);
        // In demo mode a confirmed removal changes nothing apart from clearing StudentsLoaded
        // below.
        if (yes && !(bool)XamSettings.DemoMode)
        {
            var hasInternet = await MAUIUtilities.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.RemoveStudent, Translations.RemoveStudentFailed + ": " + Translations.PleaseCheckInternet,
                    Translations.Ok);
                return;
            }

            StartCommand();
            try
            {
                // Removal comes first; the reload, ETA refresh and tracker reconciliation for the
                // removed student's GUID run only if it succeeds, since any exception jumps to the
                // catch.
                await App.BPInfoService.RemoveStudent(student.SubscriberChildGuid);
                await LoadStudents();
                await ETARefresher.Refresh(); //force ETAs to update since student list has changed
                await App.trackerSettings!.EnsureStudentsAndStopsMatch(OneSignalUtilities.GetSubscriptionID(), student.StudentGuid, false, false);
            }
            catch (Exception e)
            {
                Util.LogError("ManageStudents.RemoveCommand", e);
                await Application.Current.MainPage.DisplayAlert(Translations.RemoveStudent, Translations.RemoveStudentFailed,
                    Translations.Ok);
            }
            finally
            {
                EndCommand();
            }
        }
        // Reached after cancel, demo mode and both outcomes of the removal, so the next
        // OnAppearing always reloads.
        StudentsLoaded = false;
    }

    /// <summary>
    /// When adding is disabled it shows the with-students warning if any are listed and the
    /// no-students warning otherwise; zero students gives ShowAddStudentWarningNoStudents true.
    /// </summary>
    protected void UpdateAddStudentWarnings()
    {
        if (ShowAddStudentButton)
        {
            ShowAddStudentWarning = ShowAddStudentWarningNoStudents = false;
        }
        else
        {
            if (Students.Count > 0)
            {
                ShowAddStudentWarning = true;
                ShowAddStudentWarningNoStudents = false;
            }
            else
            {
                ShowAddStudentWarning = false;
                ShowAddStudentWarningNoStudents = true;
            }
        }
    }

    public async void HelpCommand()
    {
        // Opens help under the key "ManageStudentsPage".
        await Util.LaunchHelp("ManageStudentsPage");
    }
}
