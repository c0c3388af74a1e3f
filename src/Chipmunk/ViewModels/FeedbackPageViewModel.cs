/*
 * Backs a feedback form page: it loads the signed-in user's email and students, offers categories
 * that depend on sign-in state and student count, and packs the chosen answers plus device and
 * settings data into a submission sent to the API service. OnAppearing must run before the form is
 * used, because it fills Students and only then builds Categories from Students.Count. The bound
 * "changed" commands adjust which pickers show and which are required, and each ends by calling
 * CanSubmit, which keeps SubmitEnabled in step with the form. SubmitFeedbackCommand builds the
 * payload through CreateFeedback, ParseForm and LoadDebugInformation, and pops the page on
 * success.
 */
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Student = Chipmunk.Models.Student;

namespace Chipmunk.ViewModels
{
    class FeedbackPageViewModel : PageViewModel
    {

        public INavigation Navigation { get; set; }
        /// <summary>
        /// Each read of these properties builds a new Command around the matching handler method.
        /// </summary>
        public ICommand CategoryChanged => new Command(CategoryChangedCommand);
        public ICommand StudentChanged => new Command(StudentChangedCommand);
        public ICommand TimeChanged => new Command(TimeChangedCommand);
        public ICommand EmailChanged => new Command(EmailChangedCommand);
        public ICommand FeedbackChanged => new Command(FeedbackChangedCommand);
        public ICommand Cancel => new Command(CancelCommand);
        public ICommand SubmitFeedback => new Command(SubmitFeedbackCommand);

        public string PageName { get => Get<string>(); set => Set(value); }
        public bool LoggedIn { get => Get<bool>(); set => Set(value); }

        public ObservableCollection<FeedbackCategory> Categories { get => Get<ObservableCollection<FeedbackCategory>>(); set => Set(value); }
        public FeedbackCategory ChosenCategory { get => Get<FeedbackCategory>(); set => Set(value); }
        public Color CategoryTextColor { get => Get<Color>(); set => Set(value); }
        /// <summary>
        /// Set true on the first non-null category choice and never reset, so CanSubmit can tell
        /// "no category yet" from "category cleared".
        /// </summary>
        public bool CategoryPicked { get => Get<bool>(); set => Set(value); }

        public ObservableCollection<Student> Students { get => Get<ObservableCollection<Student>>(); set => Set(value); }
        public Student ChosenStudent { get => Get<Student>(); set => Set(value); }
        public string StudentPlaceholder { get => Get<string>(); set => Set(value); }
        public Color StudentTextColor { get => Get<Color>(); set => Set(value); }
        public bool ShowStudents { get => Get<bool>(); set => Set(value); }
        /// <summary>
        /// Required and Optional are derived from the chosen category and are never both true; both
        /// false means the category takes no student.
        /// </summary>
        public bool StudentRequired { get => Get<bool>(); set => Set(value); }
        public bool StudentOptional { get => Get<bool>(); set => Set(value); }

        public ObservableCollection<string> Times { get => Get<ObservableCollection<string>>(); set => Set(value); }
        public string ChosenTime { get => Get<string>(); set => Set(value); }
        public string TimePlaceholder { get => Get<string>(); set => Set(value); }
        public Color TimeTextColor { get => Get<Color>(); set => Set(value); }
        public bool ShowTimes { get => Get<bool>(); set => Set(value); }
        public bool TimeRequired { get => Get<bool>(); set => Set(value); }
        public bool TimeOptional { get => Get<bool>(); set => Set(value); }

        public bool EmailChecked { get => Get<bool>(); set => Set(value); }
        public string EmailText { get => Get<string>(); set => Set(value); }

        public string FeedbackText { get => Get<string>(); set => Set(value); }
        public bool ShowFeedback { get => Get<bool>(); set => Set(value); }

        public string ErrorText { get => Get<string>(); set => Set(value); }
        public bool ShowError { get => Get<bool>(); set => Set(value); }

        public bool SubmitEnabled { get => Get<bool>(); set => Set(value); }

        /// <summary>
        /// Raw student records behind Students, rebuilt on every LoadStudents call.
        /// </summary>
        private List<SubscriberChild> subscriberChildren { get; set; }

        /// <summary>
        /// The page name is kept as given and later reported as "From Page"; OnAppearing may
        /// replace it with the real page's type name.
        /// </summary>
        public FeedbackPageViewModel(string pageName)
        {
            PageName = pageName;
            LoggedIn = XamSettings.SignedIn;
            // All visibility, requirement and submit flags start false, so nothing beyond the
            // category picker is shown or enabled until a category is chosen.
            SubmitEnabled = ShowError = ShowFeedback = EmailChecked = TimeOptional = TimeRequired = 
                ShowTimes = StudentOptional = StudentRequired = ShowStudents = CategoryPicked = false;

            Categories = new ObservableCollection<FeedbackCategory>();
            Students = new ObservableCollection<Student>();

            Times = new ObservableCollection<string>();
            // The picker shows translated labels; ParseForm maps them back to the fixed values
            // "AM", "PM" and "Both".
            Times.Add(Translations.AM);
            Times.Add(Translations.PM);
            Times.Add(Translations.Both);

            // Empty strings rather than null, so ChosenTime starts in the "no time chosen" state
            // that CanSubmit and TimeChangedCommand test with IsNullOrEmpty.
            EmailText = FeedbackText = ChosenTime = "";
        }

        public async void OnAppearing()
        {
            // When opened from the menu, the name is resolved to the page under it: the first page
            // on the stack, as a TabbedPage, then its current NavigationPage, then that page's top
            // page. A failed cast at any step keeps "HamburgerMenu".
            if (PageName == "HamburgerMenu")
            {
                TabbedPage tabPage = Navigation.NavigationStack.First() as TabbedPage;

                if (tabPage != null)
                {
                    NavigationPage navPage = tabPage.CurrentPage as NavigationPage;
                    if (navPage != null)
                    {
                        Page realCurrentPage = navPage.CurrentPage;
                        if (realCurrentPage != null)
                        {
                            PageName = realCurrentPage.GetType().Name;
                        }
                    }
                }
            }

            LoggedIn = XamSettings.SignedIn;
            // Pauses the ETA refresh loop while this form is open; nothing in this class resumes
            // it.
            ETARefresher.PauseLoop();

            if (LoggedIn)
            {
                // Email comes first so EmailText is filled before the student load starts; both
                // run only when signed in.
                await LoadEmail();
                await LoadStudents();
            }

            // Must follow LoadStudents, since the category list depends on how many students were
            // loaded.
            Categories = FeedbackCategory.GetFeedbackCategories(LoggedIn, Students.Count);

            if (PageName == "AppRatingView")
            {
                // First throws if the list has no Rating category, so that category must be
                // present when the page comes from the rating view.
                ChosenCategory = Categories.Where(cat => cat.Category == Category.Rating).First();
            }

        }

        private async Task LoadEmail()
        {
            EmailText = await XamSettings.GetEmail();
        }

        /// <summary>
        /// Refills Students from demo data or the service, inside a StartCommand/EndCommand pair
        /// closed in finally. Both catch blocks discard the exception, so a failed service call
        /// leaves Students empty and the method returns normally.
        /// </summary>
        private async Task LoadStudents()
        {
            StartCommand();

            try
            {
                Students.Clear();
                subscriberChildren = new List<SubscriberChild>();
                if (XamSettings.DemoMode)
                {
                    // A quick code of "Demo", in any letter case, picks the Canadian sample set;
                    // any other demo code picks the other set.
                    LoadDemoStudents(XamSettings.QuickCode.Value.Equals("Demo", StringComparison.OrdinalIgnoreCase));

                    foreach (SubscriberChild child in subscriberChildren)
                    {
                        Students.Add(new Student(child, true));
                    }
                }
                else
                {
                    // Service results are sorted by BirthDate ascending, so the oldest child is
                    // listed first; demo data stays in its written order.
                    subscriberChildren = await App.BPInfoService.GetStudents();
                    subscriberChildren.Sort((a, b) => a.BirthDate.CompareTo(b.BirthDate));
                    foreach (SubscriberChild child in subscriberChildren)
                    {
                        Students.Add(new Student(child, false));
                    }
                }
            }
            catch (OauthException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Appends three fixed sample children to subscriberChildren, which must already be a list;
        /// both sets share the same GUIDs and student IDs and differ only in names, schools and
        /// district.
        /// </summary>
        protected void LoadDemoStudents(bool Canadian)
        {
            if (Canadian)
            {
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"),
                    LastName = "Smith",
                    FirstName = "Rebecca",
                    Grade = "10",
                    School = "Central High School",
                    District = "Maple Valley District School Board",
                    StudentID = "532576293",
                });
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"),
                    LastName = "Smith",
                    FirstName = "Nick",
                    Grade = "8",
                    School = "Southwood Middle School",
                    District = "Maple Valley District School Board",
                    StudentID = "7348576293",
                });
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"),
                    LastName = "Smith",
                    FirstName = "Albert",
                    Grade = "5",
                    School = "West Heights Elementary",
                    District = "Maple Valley District School Board",
                    StudentID = "3523598345",
                });
            }
            else
            {
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"),
                    LastName = "Jones",
                    FirstName = "Noah",
                    Grade = "10",
                    School = "Sunset Hills Senior High School",
                    District = "Harbor County Public Schools",
                    StudentID = "532576293",
                });
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"),
                    LastName = "Jones",
                    FirstName = "Lucas",
                    Grade = "8",
                    School = "Westland Middle School",
                    District = "Harbor County Public Schools",
                    StudentID = "7348576293",
                });
                subscriberChildren.Add(new SubscriberChild()
                {
                    StudentGuid = new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"),
                    LastName = "Jones",
                    FirstName = "Olivia",
                    Grade = "5",
                    School = "Oakcrest Elementary School",
                    District = "Harbor County Public Schools",
                    StudentID = "3523598345",
                });
            }
        }
        /// <summary>
        /// ChosenCategory must be non-null, since its Category and Name are read here and in
        /// ParseForm. The free-form details travel as one JSON string in Data, with four top-level
        /// keys: form answers, device details, settings and tracker settings.
        /// </summary>
        protected FeedbackFormSubmission CreateFeedback()
        {
            FeedbackFormSubmission submission = new FeedbackFormSubmission()
            {
                Category = ChosenCategory.Category,
                Client = string.IsNullOrEmpty(XamSettings.QuickCode) ? XamSettings.ClientCode : XamSettings.QuickCode,
                AppVersion = AppVersion.GetCurrentAppVersion().DisplayString,
                Email = EmailText,
                Platform = DeviceInfo.Current.Platform.ToString(),
                ContactAllowed = EmailChecked,
                App = Chipmunk.Models.Constants.Get.ServiceName,
            };

            Dictionary<string, object> debugData = new Dictionary<string, object>();
            debugData.Add("Form Information", ParseForm());
            debugData.Add("Device Information", LoadDebugInformation());
            debugData.Add("XamSettings", XamSettings.ToDebugDictionary());
            // A missing tracker settings object or data becomes a one-entry placeholder, so the
            // key is always present in the JSON.
            if (App.trackerSettings == null || App.trackerSettings.data == null)
            {
                debugData.Add("ChipmunkUserSettings", new Dictionary<string, string> { { "HasValue", "False" } });
            }
            else
            {
                debugData.Add("ChipmunkUserSettings", App.trackerSettings.data);
            }

            submission.Data = JsonConvert.SerializeObject(debugData);
            return submission;
        }

        /// <summary>
        /// Flattens the form into string pairs; absent values become the text "null" rather than a
        /// missing key.
        /// </summary>
        protected Dictionary<string, string> ParseForm()
        {
            Dictionary<string, string> Info = new Dictionary<string, string>
            {
                { "Category", ChosenCategory.Name },
                { "Student", (ChosenStudent != null) ? ChosenStudent.SubscriberChildGuid.ToString() : "null" }
            };

            // Translated labels are mapped back to fixed codes so the payload does not depend on
            // the UI language. A blank time, such as the "" set on category change, matches no
            // label and stays "null".
            string ChosenTimeValue = "null";
            if (ChosenTime != null)
            {
                if (ChosenTime.Equals(Translations.AM))
                {
                    ChosenTimeValue = "AM";
                }
                else if (ChosenTime.Equals(Translations.PM))
                {
                    ChosenTimeValue = "PM";
                }
                else if (ChosenTime.Equals(Translations.Both))
                {
                    ChosenTimeValue = "Both";
                }
            }
            Info.Add("Time", ChosenTimeValue);

            Info.Add("Email Permission", (EmailChecked) ? "True" : "False");
            Info.Add("Email", EmailText);
            Info.Add("Feedback", FeedbackText);
            Info.Add("From Page", PageName);

            return Info;
        }

        /// <summary>
        /// Gathers device model, maker, name, OS version, idiom and platform as strings. Any device
        /// type other than Virtual, unknown included, reports "False".
        /// </summary>
        protected Dictionary<string, string> LoadDebugInformation()
        {
            Dictionary<string, string> debugInformation = new Dictionary<string, string>
            {
                { "Model", DeviceInfo.Current.Model },
                { "Manufacturer", DeviceInfo.Current.Manufacturer },
                { "Name", DeviceInfo.Current.Name },
                { "OS Version", DeviceInfo.Current.VersionString },

                { "Idiom", DeviceInfo.Current.Idiom.ToString() },
                { "Platform", DeviceInfo.Current.Platform.ToString() },

                { "Virtual", DeviceInfo.Current.DeviceType switch {
                    DeviceType.Physical => "False",
                    DeviceType.Virtual => "True",
                    _ => "False",
                } },
            };
            // Records whether the push subscription is opted in, as "True" or "False".
            debugInformation.Add("OneSignal Notifications Enabled", OneSignalSDK.DotNet.OneSignal.User.PushSubscription.OptedIn ? "True" : "False");
            return debugInformation;
        }

        /// <summary>
        /// Runs whenever the category picker changes. A non-null choice clears the student and time
        /// so that answers from the previous category do not carry over, then derives the
        /// required/optional flags and picker visibility from the category.
        /// </summary>
        protected void CategoryChangedCommand()
        {
            if (ChosenCategory != null)
            {
                CategoryPicked = true;
                CategoryTextColor = Colors.Black;
                ChosenStudent = null;
                ChosenTime = "";

                StudentRequired = ChosenCategory.RequireStudent == FeedbackCategory.Requirement.Required;
                StudentOptional = ChosenCategory.RequireStudent == FeedbackCategory.Requirement.Optional;
                // The student picker shows only if the category asks for a student and at least
                // one was loaded; with zero students it stays hidden, even for Required.
                ShowStudents = (StudentRequired || StudentOptional) && Students.Count > 0;

                TimeRequired = ChosenCategory.RequireTime == FeedbackCategory.Requirement.Required;
                TimeOptional = ChosenCategory.RequireTime == FeedbackCategory.Requirement.Optional;
                ShowTimes = TimeRequired || TimeOptional;

                // Any category that does not require a student shows the optional placeholder,
                // including one that takes no student, where the picker is hidden anyway.
                StudentPlaceholder = (StudentRequired) ? Translations.Student : Translations.StudentOptional;
                TimePlaceholder = (TimeRequired) ? Translations.Time : Translations.TimeOptional;

                // A required student with exactly one choice is filled in automatically: if
                // Students holds one child, ChosenStudent becomes Students[0] and the student
                // check in CanSubmit passes with no user action.
                if (StudentRequired && Students.Count == 1)
                {
                    ChosenStudent = Students[0];
                }
            }

            CanSubmit();
        }
        protected void StudentChangedCommand()
        {
            // Grey text marks an empty picker and black marks a chosen value; the time picker uses
            // the same rule.
            StudentTextColor = (ChosenStudent == null) ? Color.FromArgb("#C8C8C8") : Colors.Black;            
            CanSubmit();
        }
        protected void TimeChangedCommand()
        {
            TimeTextColor = (string.IsNullOrEmpty(ChosenTime)) ? Color.FromArgb("#C8C8C8") : Colors.Black;
            CanSubmit();
        }
        protected void EmailChangedCommand()
        {
            CanSubmit();
        }
        protected void FeedbackChangedCommand()
        {
            CanSubmit();
        }
        protected void CancelCommand()
        {
            // The pop is not awaited, so the command returns as soon as navigation starts.
            Navigation.PopAsync();
        }

        /// <summary>
        /// Async void command bracketed by StartCommand and EndCommand. The finally block also runs
        /// on the early no-internet return, so the bracket is always closed.
        /// </summary>
        protected async void SubmitFeedbackCommand()
        {
            StartCommand();

            try
            {
                // Submission is refused with an alert when there is no connection, before any
                // payload is built.
                if (!await Util.HasInternet()) {
                    Logger.Log("SubmitFeedback", "NoInternet");
                    await App.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                    return;
                }
                var submission = CreateFeedback();
                await App.API2Service.SubmitFeedback(submission);

                await App.Current.MainPage.DisplayAlert(Translations.Submitted, Translations.FeedbackThanks, Translations.Close);
                // The page is left only after a successful send and after the thank-you alert
                // closes; on an error the page stays open with the form intact so it can be sent
                // again.
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Logger.Log("SubmitFeedback", "Error");
                Logger.Error("SubmitFeedback_Error", ex, null);

                await App.Current.MainPage.DisplayAlert(Translations.Error, Translations.ErrorSubmitting, Translations.Close);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Checks run in order, and the first one that fails sets SubmitEnabled to false and
        /// returns. For example, a category with a required time, ChosenTime "" and FeedbackText
        /// "x" stops at the time check.
        /// </summary>
        protected void CanSubmit()
        {
            if (CategoryPicked && ChosenCategory == null) { 
                SubmitEnabled = false; return;
            }
            if (StudentRequired && ChosenStudent == null) { 
                SubmitEnabled = false; return;
            }
            if (TimeRequired && string.IsNullOrEmpty(ChosenTime)) {
                SubmitEnabled = false; return;
            }
            // Feedback text is required for every category.
            if (string.IsNullOrEmpty(FeedbackText)) {
                SubmitEnabled = false; return;
            }
            // The email is validated only when contact is allowed; with the box unchecked, any
            // EmailText, even empty, passes.
            if(EmailChecked && !EmailUtil.IsValidEmail(EmailText)) {
                SubmitEnabled = false; return;
            }
            SubmitEnabled = true;
        }
    }
}
