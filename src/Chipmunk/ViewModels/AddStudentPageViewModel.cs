/*
 * Backs a page for adding a student: on appearing it loads add-student settings, and the
 * authentication type in those settings decides which input fields are shown. In demo mode the
 * settings are a fixed list of schools; otherwise they come from App.BPInfoService. Every edit,
 * grade change or date change re-runs AddStudentValid to enable or disable the add button, and
 * choosing a school reloads the grade list for that school's ID. On submit the entered names are
 * mapped to a school ID and a grade GUID and the street number is parsed. The request goes to the
 * service, VersionCheck normalises the result, and on success ETA data is refreshed and the page
 * is popped.
 */
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Chipmunk.ViewModels
{
    public class AddStudentPageViewModel : PageViewModel
    {
        /// <summary>
        /// Must be assigned before AddStudent or Cancel runs, because both pop the page through it.
        /// </summary>
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Set to true only after a successful add, or after any submit in demo mode. It is reset
        /// to false on cancel or when submit throws.
        /// </summary>
        public bool StudentAddSuccess = false;
        public bool Cancelled = false;

        /// <summary>
        /// Full grade records for the current school, kept so submit can map the chosen name in
        /// grade back to its GradeGuid. It is null until a school change loads them.
        /// </summary>
        private List<Ralriren.Apps.Shared.Services.BPInfo.Models.Grade> Grades;

        /// <summary>
        /// Each read of a getter builds a new Command around its handler, with no can-execute
        /// check. Whether adding is allowed is reflected in AddStudentButtonEnabled instead.
        /// </summary>
        public ICommand AddStudent
        {
            get => new Command(AddStudentCommand);
        }
        public ICommand Cancel
        {
            get => new Command(CancelCommand);
        }
        public ICommand Help
        {
            get => new Command(HelpCommand);
        }
        public ICommand EntryTextChanged
        {
            get => new Command(EntryTextChangedCommand);
        }
        public ICommand SuggestionEntryTextChanged
        {
            get => new Command(SuggestionEntryTextChangedCommand);
        }
        public ICommand GradeChanged
        {
            get => new Command(GradeChangedCommand);
        }
        public ICommand DateChanged
        {
            get => new Command(DateChangedCommand);
        }
        public string studentID
        {
            get => Get<string>();
            set => Set(value);
        }
        public string studentIDText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool studentIDVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string alternateID
        {
            get => Get<string>();
            set => Set(value);
        }
        public string alternateIDText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool alternateIDVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string firstName
        {
            get => Get<string>();
            set => Set(value);
        }
        public string firstNameText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool firstNameVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string lastName
        {
            get => Get<string>();
            set => Set(value);
        }
        public string lastNameText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool lastNameVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        /// <summary>
        /// A plain auto-property rather than a Get/Set one. It starts at the current time, so only
        /// birthDateSelected tells whether the user actually picked a date.
        /// </summary>
        public DateTime selectedDate { get; set; }
        public string birthDateText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool birthDateVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public bool birthDateSelected
        {
            get => Get<bool>();
            set => Set(value);
        }
        public bool birthDateTextVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public Microsoft.Maui.Graphics.Color datePickerTextColor
        {
            get => Get<Microsoft.Maui.Graphics.Color>();
            set => Set(value);
        }
        public ObservableCollection<string> FilteredSchools
        {
            get => Get<ObservableCollection<string>>();
            set => Set(value);
        }
        /// <summary>
        /// The full list of school names; FilteredSchools is rebuilt from it on each edit of the
        /// suggestion entry.
        /// </summary>
        public List<string> AllSchools { get; set; }
        public string SchoolText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool schoolVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string grade
        {
            get => Get<string>();
            set => Set(value);
        }
        public ObservableCollection<string> grades
        {
            get => Get<ObservableCollection<string>>();
            set => Set(value);
        }
        public string gradeText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool gradesEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }
        public bool gradesVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public Microsoft.Maui.Graphics.Color gradePickerTextColor
        {
            get => Get<Microsoft.Maui.Graphics.Color>();
            set => Set(value);
        }
        public string streetNumber
        {
            get => Get<string>();
            set => Set(value);
        }
        public string streetNumberText
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool streetNumberVisible
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string ErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }
        public string StudentIDMask
        {
            get => Get<string>();
            set => Set(value);
        }
        public string StreetNumMask
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool AddStudentButtonEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }
        /// <summary>
        /// Only changed through OpenSuggestionList and CloseSuggestionList.
        /// </summary>
        public bool SchoolSuggestionListOpen
        {
            get => Get<bool>();
            private set => Set(value);
        }
        /// <summary>
        /// LoadData replaces this with the service result. If that call throws, the empty instance
        /// created in the constructor stays.
        /// </summary>
        private AddStudentSettings Settings { get; set; }

        public AddStudentPageViewModel()
        {
            this.selectedDate = DateTime.Now;
            // Date text starts white; DateChangedCommand switches it to black once a date is
            // picked.
            this.datePickerTextColor = Colors.White;
            this.birthDateSelected = false;
            // These labels are defaults; LoadData replaces the two ID labels when the settings
            // supply a StudentIDString.
            this.studentIDText = "Student ID";
            this.alternateIDText = "Alternate ID";
            this.firstNameText = "First Name";
            this.lastNameText = "Last Name";
            this.birthDateText = "Birthdate";
            this.gradeText = "Grade";
            this.streetNumberText = "Home Street Number";
            this.grades = new ObservableCollection<string>();
            this.FilteredSchools = new ObservableCollection<string>();
            this.AllSchools = new List<string>();
            this.ErrorMessage = "";
            // Grades stay disabled and the add button stays off until a school change or an edit
            // re-evaluates them.
            this.gradesEnabled = false;
            this.AddStudentButtonEnabled = false;
            this.Settings = new AddStudentSettings();
        }
        /// <summary>
        /// Loads the settings first, then forces the school suggestion list closed.
        /// </summary>
        public async Task OnAppearing()
        {
            await LoadData();
            CloseSuggestionList();
        }
        private async Task LoadData()
        {
            StartCommand();
            try
            {
                if (XamSettings.DemoMode)
                {
                    // Demo mode uses authentication type 5 and five built-in school names without
                    // calling the service. SchoolChangedCommand also skips loading grades in demo
                    // mode.
                    Settings.StudentAuthenticationType = 5;
                    Settings.Schools = new List<SchoolDisplay>();
                    Settings.Schools.Add(new SchoolDisplay() { Name = "Central High School" });
                    Settings.Schools.Add(new SchoolDisplay() { Name = "East Meadows Secondary School" });
                    Settings.Schools.Add(new SchoolDisplay() { Name = "Northside Elementary" });
                    Settings.Schools.Add(new SchoolDisplay() { Name = "Southwood Middle School" });
                    Settings.Schools.Add(new SchoolDisplay() { Name = "West Heights Elementary" });
                }
                else
                {
                    Settings = await App.BPInfoService.GetAddStudentSettings();
                }
                // Sets the Visible flags that AddStudentValid and submit rely on.
                SetControlVisibility(Settings.StudentAuthenticationType);
                AllSchools = Settings.Schools.Select(s => { return s.Name; }).ToList();
                FilteredSchools = new ObservableCollection<string>(AllSchools);
                // A mask is only overwritten when the setting is not the empty string; otherwise
                // the current mask is kept.
                if (Settings.StreetNumMask != "")
                    StreetNumMask = Settings.StreetNumMask;
                if (Settings.StudentIDMask != "")
                    StudentIDMask = Settings.StudentIDMask;
                // A custom ID label replaces both the student ID label and the alternate ID label.
                if (!string.IsNullOrEmpty(Settings.StudentIDString))
                {
                    studentIDText = Settings.StudentIDString;
                    alternateIDText = Settings.StudentIDString;
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and shown in an alert, and EndCommand still runs
                // from finally.
                Util.LogError(ex);
                await App.Current.MainPage.DisplayAlert(Translations.Error, ex.Message, Translations.Ok);
            }
            finally
            {
                EndCommand();
            }
        }
        /// <summary>
        /// Maps the authentication type code to the set of fields shown. For example, type 3 shows
        /// last name, birthdate, school and grade, and hides student ID, alternate ID, first name
        /// and street number. A code listed nowhere, such as 1 or 6, hides every field, and
        /// AddStudentValid then returns true.
        /// </summary>
        private void SetControlVisibility(int iStudentAuthenticationType)
        {
            studentIDVisible = iStudentAuthenticationType == 2 ||
                iStudentAuthenticationType == 4 ||
                iStudentAuthenticationType == 5;
            alternateIDVisible = iStudentAuthenticationType == 7 ||
                iStudentAuthenticationType == 8 ||
                iStudentAuthenticationType == 9;
            firstNameVisible = iStudentAuthenticationType == 11;
            lastNameVisible = iStudentAuthenticationType == 3 || iStudentAuthenticationType == 11;
            // The birthdate picker and its placeholder text start with the same visibility;
            // DateChangedCommand later hides only the placeholder.
            birthDateVisible = birthDateTextVisible =
                    iStudentAuthenticationType == 3 ||
                    iStudentAuthenticationType == 4 ||
                    iStudentAuthenticationType == 5 ||
                    iStudentAuthenticationType == 8 ||
                    iStudentAuthenticationType == 9 ||
                    iStudentAuthenticationType == 11;

            schoolVisible = iStudentAuthenticationType == 2 ||
                    iStudentAuthenticationType == 3 ||
                    iStudentAuthenticationType == 4 ||
                    iStudentAuthenticationType == 5 ||
                    iStudentAuthenticationType == 7 ||
                    iStudentAuthenticationType == 8 ||
                    iStudentAuthenticationType == 9 ||
                    iStudentAuthenticationType == 11;
            // Types 5 and 9 show the school but not grades, so for them no grade is required or
            // sent.
            gradesVisible = iStudentAuthenticationType == 2 ||
                iStudentAuthenticationType == 3 ||
                iStudentAuthenticationType == 4 ||
                iStudentAuthenticationType == 7 ||
                iStudentAuthenticationType == 8 ||
                iStudentAuthenticationType == 11;
            streetNumberVisible =
                iStudentAuthenticationType == 2 ||
                iStudentAuthenticationType == 5 ||
                iStudentAuthenticationType == 7 ||
                iStudentAuthenticationType == 9;
        }
        /// <summary>
        /// Passing through the opposite value first makes the final assignment a change from the
        /// value just before it, even if the list was already closed.
        /// </summary>
        public void CloseSuggestionList()
        {
            SchoolSuggestionListOpen = true;
            SchoolSuggestionListOpen = false;
        }
        /// <summary>
        /// The same two-step toggle as CloseSuggestionList, ending open.
        /// </summary>
        public void OpenSuggestionList()
        {
            SchoolSuggestionListOpen = false;
            SchoolSuggestionListOpen = true;
        }

        /// <summary>
        /// Reloads the grade list for the school named in SchoolText. It does nothing while grades
        /// are hidden or in demo mode.
        /// </summary>
        public async void SchoolChangedCommand()
        {
            StartCommand();
            try
            {
                if (gradesVisible == false || XamSettings.DemoMode == true)
                    return;

                // The current grade is remembered so it can be restored if the new school offers a
                // grade with the same name.
                string currGrade = grade;
                grades.Clear();
                // An unmatched school name gives an empty ID, which is still passed to the
                // service.
                string selectedSchoolId = Settings.Schools.Find(s => { return s.Name == SchoolText; })?.SchoolID ?? string.Empty;
                Grades = await App.BPInfoService.GetAddStudentGrades(selectedSchoolId);
                grades = new ObservableCollection<string>(Grades.Select(g => { return g.GradeName; }).ToList());
                // For example, with grade "5" selected and the new list containing "5", the
                // selection stays. Otherwise it is cleared, and AddStudentValid treats it as
                // missing when the list is not empty.
                if (grades.Contains(currGrade))
                    grade = currGrade;
                else
                    grade = null;
                // A school with no grades disables the picker, which also drops the grade
                // requirement in AddStudentValid.
                gradesEnabled = grades.Count > 0;
                AddStudentButtonEnabled = AddStudentValid();
            }
            catch (Exception ex)
            {
                Util.LogError(ex);
                await App.Current.MainPage.DisplayAlert(Translations.Error, ex.Message, Translations.Ok);
            }
            finally
            {
                EndCommand();
            }
        }
        protected void GradeChangedCommand()
        {
            StartCommand();
            gradePickerTextColor = Colors.Black;
            AddStudentButtonEnabled = AddStudentValid();
            EndCommand();
        }
        /// <summary>
        /// Picking a date is the only way birthDateSelected becomes true, and it also hides the
        /// placeholder text.
        /// </summary>
        protected void DateChangedCommand()
        {
            StartCommand();
            datePickerTextColor = Colors.Black;
            birthDateSelected = true;
            birthDateTextVisible = !birthDateSelected;
            AddStudentButtonEnabled = AddStudentValid();
            EndCommand();
        }
        /// <summary>
        /// Normalises a result from older endpoints. If ClientEndpointVersion is at least
        /// 111100184, or the result value is above 1, the result passes through unchanged.
        /// Otherwise a value of 1 becomes Success, and any other value, such as 0, becomes
        /// FailedToAddStudent.
        /// </summary>
        private AddStudentResults VersionCheck(AddStudentResults apiResponse)
        {
            var apiResponseValue = (int)apiResponse;

            if (XamSettings.ClientEndpointVersion >= 111100184 || apiResponseValue > 1)
                return apiResponse;

            if (apiResponseValue == 1)
                return AddStudentResults.Success;
            return AddStudentResults.FailedToAddStudent;
        }
        /// <summary>
        /// Returns false at the first shown field left empty, and hidden fields are never checked.
        /// Grade is tested against gradesEnabled rather than gradesVisible, so it is only required
        /// once a school has returned grades.
        /// </summary>
        protected bool AddStudentValid()
        {
            if (studentIDVisible &&
                string.IsNullOrEmpty(this.studentID))
                return false;
            if (alternateIDVisible &&
                 string.IsNullOrEmpty(this.alternateID))
                return false;
            if (firstNameVisible &&
                string.IsNullOrEmpty(this.firstName))
                return false;
            if (lastNameVisible &&
                string.IsNullOrEmpty(this.lastName))
                return false;
            if (birthDateVisible &&
                !birthDateSelected)
                return false;
            if (schoolVisible &&
                string.IsNullOrEmpty(SchoolText))
                return false;
            if (gradesEnabled &&
                string.IsNullOrEmpty(grade))
                return false;
            if (streetNumberVisible &&
                string.IsNullOrEmpty(streetNumber))
                return false;
            return true;
        }
        protected void EntryTextChangedCommand()
        {
            StartCommand();
            AddStudentButtonEnabled = AddStudentValid();
            EndCommand();
        }
        /// <summary>
        /// Filters schools by a case-insensitive substring match under the current culture, then
        /// opens the suggestion list. For example, typing "high" keeps only "Central High School"
        /// from the demo list.
        /// </summary>
        protected void SuggestionEntryTextChangedCommand()
        {
            StartCommand();
            FilteredSchools = new ObservableCollection<string>(AllSchools.Where(s => s.Contains(SchoolText, StringComparison.CurrentCultureIgnoreCase)).ToList());
            OpenSuggestionList();
            EndCommand();
        }
        /// <summary>
        /// Submits the student. In demo mode nothing is sent and the result is treated as Success.
        /// </summary>
        protected async void AddStudentCommand()
        {
            StartCommand();
            try
            {
                AddStudentResults addStudentResult;
                if (!XamSettings.DemoMode)
                {
                    ErrorMessage = "";
                    var districtGuid = "";
                    // School and grade names are mapped back to their IDs. A hidden field or an
                    // unmatched name leaves an empty string or Guid.Empty.
                    if (schoolVisible)
                        districtGuid = (Settings.Schools.FirstOrDefault(sc => { return sc.Name == SchoolText; }))?.SchoolID ?? "";
                    var gradeGuid = Guid.Empty;
                    if (gradesVisible && Grades != null)
                        gradeGuid = Grades.FirstOrDefault(g => { return g.GradeName == grade; })?.GradeGuid ?? Guid.Empty;
                    // Stays 0 when the street number is hidden.
                    int streetNumberInt = 0;
                    // A street number that does not parse sets an error, and no request is sent.
                    if (streetNumberVisible && !int.TryParse(streetNumber, out streetNumberInt))
                    {
                        ErrorMessage = Translations.InvalidStreetNumber;
                        return;
                    }
                    // When only an alternate ID was entered, it is written into studentID and sent
                    // as the student ID, which also changes the bound studentID property.
                    if (string.IsNullOrEmpty(this.studentID) && this.alternateID != null)
                    {
                        this.studentID = this.alternateID;
                    }

                    // All fields are sent even when hidden, carrying their empty or default
                    // values. The birthdate is selectedDate, which is the view model's creation
                    // time if no date was picked.
                    addStudentResult = await App.BPInfoService.AddStudent(
                        studentID: this.studentID,
                        district: districtGuid,
                        grade: gradeGuid,
                        homeResidence: streetNumberInt,
                        lastName: this.lastName,
                        birthDate: this.selectedDate,
                        firstName: this.firstName);
                    addStudentResult = VersionCheck(addStudentResult);
                    // A failed result leaves the page open with its error text.
                    if (!AddStudentResultsHelpers.IsSuccess(addStudentResult))
                    {
                        ErrorMessage = AddStudentResultsHelpers.GetErrorMessage(addStudentResult);
                    }
                }
                else
                {
                    addStudentResult = AddStudentResults.Success;
                }
                // On success ETA data is refreshed before the page is popped.
                if (AddStudentResultsHelpers.IsSuccess(addStudentResult))
                {
                    StudentAddSuccess = true;
                    await ETARefresher.Refresh();
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the refresh or navigation after a successful
                // add, shows a generic error and clears StudentAddSuccess.
                ErrorMessage = Translations.FailedToAddStudent;
                StudentAddSuccess = false;
                Util.LogError(ErrorMessage, ex);

            }
            finally
            {
                EndCommand();
            }
        }
        protected async void CancelCommand()
        {
            // Marks the page as cancelled rather than successful, then pops it.
            StudentAddSuccess = false;
            Cancelled = true;
            await Navigation.PopAsync();
        }
        protected async void HelpCommand()
        {
            await Util.LaunchHelp("AddStudentPage");
        }
    }
}
