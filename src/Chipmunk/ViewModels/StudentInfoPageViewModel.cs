/*
 * Loads one student's profile, addresses, to-school and from-school stops and scan history for a
 * page, with the student picked by the GUID passed to the constructor. Each time the page appears,
 * OnAppearing calls LoadStudent, which empties the four collections in place and then fills them
 * in one of two ways: from built-in demo records chosen by the quick code and the GUID, or from
 * the student information service. Both ways keep only stops not flagged as transfer drop-offs.
 * After either path the four transportation flags are recomputed from the stop counts. Failures
 * show an alert, and the busy state is always closed in a finally block.
 */
using Chipmunk.Models;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Chipmunk.ViewModels;

public class StudentInfoPageViewModel : PageViewModel
{
    /// <summary>
    /// Set once in the constructor and never changed afterwards. It is both the key sent to the
    /// information service and the value compared against the fixed GUIDs in the demo branches.
    /// </summary>
    private Guid mStudentGuid;

    /// <summary>
    /// A new Command is built on every read of this property. Each one runs HelpCommand, which
    /// opens the help topic for this page.
    /// </summary>
    public ICommand Help => new Command(HelpCommand);

    /// <summary>
    /// Replaced as a whole object, never edited field by field. This happens with the service
    /// result, with a demo record, or with the empty instance made in the constructor, so a
    /// property change is raised for each load.
    /// </summary>
    public StudentInfo StudentInfo
    {
        get => Get<StudentInfo>();
        set => Set(value);
    }

    /// <summary>
    /// This collection and the three below are created once in the constructor. LoadStudent only
    /// clears and refills them, so any view bound to these instances keeps the same collection
    /// across reloads.
    /// </summary>
    public ObservableCollection<StudentAddress> StudentAddressList
    {
        get => Get<ObservableCollection<StudentAddress>>();
        set => Set(value);
    }

    /// <summary>
    /// Holds the stops the student uses to get to school. Its count decides HasToSchool after each
    /// load.
    /// </summary>
    public ObservableCollection<StudentStop> ToSchoolList
    {
        get => Get<ObservableCollection<StudentStop>>();
        set => Set(value);
    }

    /// <summary>
    /// Holds the stops the student uses to get home from school. Its count decides HasFromSchool
    /// after each load.
    /// </summary>
    public ObservableCollection<StudentStop> FromSchoolList
    {
        get => Get<ObservableCollection<StudentStop>>();
        set => Set(value);
    }

    /// <summary>
    /// In the service path this is filled oldest scan first, after the sort in LoadStudent. The
    /// demo path adds scans in creation order and does not sort them.
    /// </summary>
    public ObservableCollection<StudentScan> StudentScanList
    {
        get => Get<ObservableCollection<StudentScan>>();
        set => Set(value);
    }

    /// <summary>
    /// HasToSchool and HasFromSchool start true in the constructor. After a successful load they
    /// become true only when the matching list has at least one stop.
    /// </summary>
    public bool HasToSchool
    {
        get => Get<bool>();
        set => Set(value);
    }

    public bool HasFromSchool
    {
        get => Get<bool>();
        set => Set(value);
    }

    /// <summary>
    /// Both this flag and HasNoTransportation are derived from the two flags above at the end of
    /// LoadStudent. Nothing else sets them, except the starting values in the constructor.
    /// </summary>
    public bool HasBothTransportation
    {
        get => Get<bool>();
        set => Set(value);
    }

    public bool HasNoTransportation
    {
        get => Get<bool>();
        set => Set(value);
    }

    /// <summary>
    /// Set is given both names because SeatNotVisible is computed from this value and has no
    /// storage of its own. A binding to SeatNotVisible can only learn of a change through the name
    /// passed here.
    /// </summary>
    public bool SeatVisible
    {
        get => Get<bool>();
        set => Set(value, nameof(SeatVisible), nameof(SeatNotVisible));
    }

    /// <summary>
    /// Always the negation of SeatVisible, read live. It updates when SeatVisible's setter names
    /// it.
    /// </summary>
    public bool SeatNotVisible => !SeatVisible;

    /// <summary>
    /// Stores the GUID and creates every collection before any load runs. This means bindings never
    /// see null lists, even if loading later fails.
    /// </summary>
    public StudentInfoPageViewModel(Guid studentGuid)
    {
        mStudentGuid = studentGuid;

        StudentInfo = new StudentInfo();
        StudentAddressList = new ObservableCollection<StudentAddress>();
        ToSchoolList = new ObservableCollection<StudentStop>();
        FromSchoolList = new ObservableCollection<StudentStop>();
        StudentScanList = new ObservableCollection<StudentScan>();

        // These starting values report both directions present and none missing until the first
        // successful load replaces them with counts-based values.
        HasToSchool = true;
        HasFromSchool = true;
        HasBothTransportation = true;
        HasNoTransportation = false;
        // Read once at construction from the settings. A later change to the setting is not picked
        // up by a page that already exists.
        SeatVisible = XamSettings.ShowStudentSeat;
    }

    /// <summary>
    /// Awaits the full load, so a caller awaiting OnAppearing resumes only after the lists, flags
    /// and any error alert are done.
    /// </summary>
    public async Task OnAppearing()
    {
        await LoadStudent();
    }

    /// <summary>
    /// Rebuilds all page data for mStudentGuid. StartCommand and EndCommand wrap the work, and the
    /// finally block makes sure EndCommand runs after success, after a demo load, or after the
    /// error alert. If an exception is thrown partway, the lists keep whatever was added before it
    /// and the flags keep their previous values, because the flag updates come last.
    /// </summary>
    private async Task LoadStudent()
    {
        StartCommand();
        try
        {
            // Clearing first lets OnAppearing run many times without the same stops, addresses or
            // scans being added again on each visit.
            StudentAddressList.Clear();
            ToSchoolList.Clear();
            FromSchoolList.Clear();
            StudentScanList.Clear();

            // Demo mode never calls the service. All data comes from LoadDemoStudentInfo, and that
            // data is keyed on the quick code and the GUID.
            if (XamSettings.DemoMode)
            {
                LoadDemoStudentInfo();

                // Each filter is copied with ToList before removing, so the collection is not
                // changed while it is being enumerated. This mirrors the service path's rule of
                // dropping entries whose IsTransferDropOff is true.
                ToSchoolList.Where(x => x.IsTransferDropOff).ToList().ForEach(i => ToSchoolList.Remove(i));
                FromSchoolList.Where(x => x.IsTransferDropOff).ToList().ForEach(i => FromSchoolList.Remove(i));
            }
            else
            {
                // Uses the default language id from the translator for the request. Any exception
                // thrown here goes to the catch block and is shown as an alert.
                var studentInformation = await App.BPInfoService.GetStudentInformation(mStudentGuid, Translator.GetDefaultLanguageId());
                StudentInfo = studentInformation.studentInfo;

                // Pickup stops feed ToSchoolList, and only those with IsTransferDropOff equal to
                // false are kept. For example, of three stops where one is flagged, two are added.
                foreach (var ss in studentInformation.studentPickupStops)
                {
                    if (ss.IsTransferDropOff == false)
                    {
                        ToSchoolList.Add(ss);
                    }
                }
                // Drop-off stops feed FromSchoolList under the same IsTransferDropOff filter as
                // the pickup stops.
                foreach (var ss in studentInformation.studentDropoffStops)
                {
                    if (ss.IsTransferDropOff == false)
                    {
                        FromSchoolList.Add(ss);
                    }
                }
                // Addresses are copied over unfiltered, in the order the service returns them.
                foreach (var sa in studentInformation.studentAddresses)
                {
                    StudentAddressList.Add(sa);
                }

                // Sorts the service's scan list in place, ascending by EventTime, and puts scans
                // with no time after all timed ones. Two untimed scans compare equal, so their
                // relative order is not guaranteed.
                studentInformation.studentScans.Sort((a, b) =>
                {
                    if (a.EventTime != null && b.EventTime != null)
                    {
                        return a.EventTime.Value.CompareTo(b.EventTime.Value);
                    }
                    else if (a.EventTime != null)
                    {
                        // Only a has a time, so a goes before b. This is what moves every untimed
                        // scan to the end.
                        return -1;
                    }
                    else if (b.EventTime != null)
                    {
                        return 1;
                    }
                    return 0;
                });
                // Copies the sorted scans so that StudentScanList shows the earliest event first.
                foreach (var sscan in studentInformation.studentScans)
                {
                    StudentScanList.Add(sscan);
                }
            }

            // These run after both paths. For example, 2 to-school stops and 0 from-school stops
            // give HasToSchool true and HasFromSchool false, so HasBothTransportation is false and
            // HasNoTransportation is false.
            HasToSchool = ToSchoolList.Count >= 1;
            HasFromSchool = FromSchoolList.Count >= 1;
            HasBothTransportation = HasToSchool && HasFromSchool;
            // This is true only when both lists ended up empty. It can never be true together with
            // HasBothTransportation.
            HasNoTransportation = HasToSchool == false && HasFromSchool == false;
        }
        catch (Exception ex)
        {
            // The exception message is shown as is, with translated title and button text. The
            // alert is awaited, so EndCommand runs only after it is dismissed.
            await Application.Current.MainPage.DisplayAlert(Translations.Error, ex.Message, Translations.Ok);
        }
        finally
        {
            EndCommand();
        }
    }

    /// <summary>
    /// Passes this page's help key to the shared utility.
    /// </summary>
    protected async void HelpCommand()
    {
        await Utilities.Util.LaunchHelp("StudentInfoPage");
    }

    /// <summary>
    /// Fills the collections with fixed sample data for demo mode. The quick code picks one of two
    /// data sets, and the GUID picks one of three students within it. A GUID matching none of them
    /// leaves StudentInfo as it was and adds only the two addresses, so both stop lists stay empty
    /// and HasNoTransportation becomes true.
    /// </summary>
    private void LoadDemoStudentInfo()
    {
        // The comparison ignores case, so any casing of this quick code picks the first data set.
        // Any other quick code falls through to the second set.
        if (XamSettings.QuickCode.Value.Equals("Demo", StringComparison.OrdinalIgnoreCase))
        {
            // Both addresses are added for every student in this data set before the GUID is
            // checked.
            StudentAddressList.Add(new StudentAddress() { AddressTitle = "Home", Apt = "", StreetNum = 25, StreetName = "Maple Grove Rd", Municipality = "Mississauga", Prov = "ON", PC = "X0X 0X0", LocationID = "" });
            StudentAddressList.Add(new StudentAddress() { AddressTitle = "Grandparents", Apt = "", StreetNum = 410, StreetName = "Birch Hollow Way", Municipality = "Mississauga", Prov = "ON", PC = "X0X 0X1", LocationID = "" });

            // Each branch sets the profile, then the to-school and from-school stops, then
            // generates scans relative to the current date.
            if (mStudentGuid == new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"))
            {
                StudentInfo = new StudentInfo() { FirstName = "Rebecca", LastName = "Smith", School = "Central High School", District = "Lakeview Education Authority", Grade = "Grade 10" };

                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, 
                    StopTime = "8:23 AM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 246 (CHS_013 AM)", OperatorText = "", Seat = "7A" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff,
                    StopTime = "8:47 AM", StopText = "Central High School", RouteRunText = "Route 246 (CHS_013 AM)", OperatorText = "", Seat = "7A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup, 
                    StopTime = "3:35 PM", StopText = "Central High School", RouteRunText = "Route 246 (CHS_013 PM)", OperatorText = "", Seat = "7A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff, 
                    StopTime = "4:03 PM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 246 (CHS_013 PM)", OperatorText = "", Seat = "7A" });

                // Gives the number of days the scan loop may go back. Monday gives 1, Wednesday 3,
                // Friday 5, and Saturday and Sunday both give 6.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                // Runs min(5, diff) times. On Wednesday it covers today, Tuesday and Monday. On
                // Friday it covers Monday through Friday. On Sunday it covers today back through
                // Thursday.
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    // Counts back i days from now. The date parts are then combined with fixed
                    // clock times to make each scan.
                    DateTime y = DateTime.Now.AddDays(-i);
                    // Only today (i equal to 0) can be cut short. Each continue skips the rest of
                    // that day's scans, so at 10:00 today gets the 8:24 and 8:46 scans, and before
                    // 8:24 it gets none.
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    // For the current day this holds back the afternoon scans until 15:35 has
                    // passed. For earlier days the check is skipped and all four scans are added.
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
            else if (mStudentGuid == new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"))
            {
                // Second student in this set. It has four stops each way, including transfer
                // stops.
                StudentInfo = new StudentInfo() { FirstName = "Nick", LastName = "Smith", School = "Southwood Middle School", District = "Lakeview Education Authority", Grade = "Grade 8" };

                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, 
                    StopTime = "8:23 AM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 011 (ADV_001 AM)", OperatorText = "", Seat = "3C" });
                // The transfer stops are added here, but LoadStudent removes every entry whose
                // IsTransferDropOff is true once this method returns.
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferDropoff,
                    StopTime = "8:34 AM", StopText = "Arthur Dent Vocational", RouteRunText = "Route 011 (ADV_001 AM)", OperatorText = "", Seat = "3C" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferPickup,
                    StopTime = "8:35 AM", StopText = "Arthur Dent Vocational", RouteRunText = "Route 012 (SMS_004 AM)", OperatorText = "", Seat = "4D" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff,
                    StopTime = "8:47 AM", StopText = "Southwood Middle School", RouteRunText = "Route 012 (SMS_004 AM)", OperatorText = "", Seat = "4D" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup,
                    StopTime = "3:35 PM", StopText = "Southwood Middle School", RouteRunText = "Route 012 (SMS_004 PM)", OperatorText = "", Seat = "4D" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferDropoff,
                    StopTime = "8:34 AM", StopText = "Arthur Dent Vocational", RouteRunText = "Route 012 (SMS_004 AM)", OperatorText = "", Seat = "4D" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferPickup,
                    StopTime = "8:35 AM", StopText = "Arthur Dent Vocational", RouteRunText = "Route 011 (ADV_001 AM)", OperatorText = "", Seat = "3C" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff,
                    StopTime = "4:03 PM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 011 (ADV_001 AM)", OperatorText = "", Seat = "3C" });

                // Same day-count and partial-day rules as the first student's scan loop.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    DateTime y = DateTime.Now.AddDays(-i);
                    if(i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
            else if (mStudentGuid == new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"))
            {
                // Third student in this set, with two stops each way.
                StudentInfo = new StudentInfo() { FirstName = "Albert", LastName = "Smith", School = "West Heights Elementary", District = "Lakeview Education Authority", Grade = "Grade 5" };

                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, 
                    StopTime = "8:03 AM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 531 (WHE_017 AM)", OperatorText = "", Seat = "12A" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff,
                    StopTime = "8:27 AM", StopText = "West Heights Elementary", RouteRunText = "Route 531 (WHE_017 AM)", OperatorText = "", Seat = "12A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup, 
                    StopTime = "3:15 PM", StopText = "West Heights Elementary", RouteRunText = "Route 531 (WHE_017 PM)", OperatorText = "", Seat = "12A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff, 
                    StopTime = "3:43 PM", StopText = "25 Maple Grove Rd", RouteRunText = "Route 531 (WHE_017 PM)", OperatorText = "", Seat = "12A" });

                // Same scan generation as the other students: up to five days, with today cut off
                // at the current time.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    DateTime y = DateTime.Now.AddDays(-i);
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
        }
        else
        {
            // The second data set, used when the quick code does not match. It adds its own pair
            // of addresses before the GUID is checked.
            StudentAddressList.Add(new StudentAddress() { AddressTitle = "Home", Apt = "", StreetNum = 1200, StreetName = "NW 12th St", Municipality = "Miami", Prov = "FL", PC = "33100", LocationID = "" });
            StudentAddressList.Add(new StudentAddress() { AddressTitle = "Grandparents", Apt = "", StreetNum = 880, StreetName = "NE 20th Ter", Municipality = "Miami", Prov = "FL", PC = "33101", LocationID = "" });

            // Uses the same three GUIDs as the first set, so one GUID maps to a different student
            // depending on the quick code.
            if (mStudentGuid == new Guid("AFBC0325-F670-E911-96A4-00155D1D7170"))
            {
                StudentInfo = new StudentInfo() { FirstName = "Noah", LastName = "Jones", School = "Sunset Hills Senior High School", District = "Harbor Valley Unified", Grade = "Grade 10" };
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, StopTime = "8:23 AM", StopText = "1200 NW 12th St", RouteRunText = "Route 246 (SHSHS_013 AM)", OperatorText = "", Seat = "12A" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff, StopTime = "8:47 AM", StopText = "Sunset Hills Senior High School", RouteRunText = "Route 246 (SHSHS_013 AM)", OperatorText = "", Seat = "12A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup, StopTime = "3:35 PM", StopText = "Sunset Hills Senior High School", RouteRunText = "Route 246 (SHSHS_013 PM)", OperatorText = "", Seat = "12A" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff, StopTime = "4:03 PM", StopText = "1200 NW 12th St", RouteRunText = "Route 246 (SHSHS_013 PM)", OperatorText = "", Seat = "12A" });

                // The scan loop here matches the first set's loop exactly, including the scan
                // addresses.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    DateTime y = DateTime.Now.AddDays(-i);
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
            else if (mStudentGuid == new Guid("AFBC0326-F670-E911-96A4-00155D1D7170"))
            {
                // Middle student in this set. Its to-school and from-school lists each include a
                // transfer pair.
                StudentInfo = new StudentInfo() { FirstName = "Lucas", LastName = "Jones", School = "Westland Middle School", District = "Harbor Valley Unified", Grade = "Grade 8" };
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, StopTime = "8:23 AM", StopText = "1200 NW 12th St", RouteRunText = "Route 011 (ADMS_001 AM)", OperatorText = "", Seat = "7D" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferDropoff, StopTime = "8:34 AM", StopText = "Arthur Dent Middle School", RouteRunText = "Route 011 (ADMS_001 AM)", OperatorText = "", Seat = "7D" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferPickup, StopTime = "8:35 AM", StopText = "Arthur Dent Middle School", RouteRunText = "Route 012 (WMS_004 AM)", OperatorText = "", Seat = "9B" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff, StopTime = "8:47 AM", StopText = "Westland Middle School", RouteRunText = "Route 012 (WMS_004 AM)", OperatorText = "", Seat = "9B" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup, StopTime = "3:35 PM", StopText = "Westland Middle School", RouteRunText = "Route 012 (WMS_004 PM)", OperatorText = "", Seat = "9B" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferDropoff, StopTime = "8:34 AM", StopText = "Arthur Dent Middle School", RouteRunText = "Route 012 (WMS_004 AM)", OperatorText = "", Seat = "9B" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.TransferPickup, StopTime = "8:35 AM", StopText = "Arthur Dent Middle School", RouteRunText = "Route 011 (ADMS_001 AM)", OperatorText = "", Seat = "7D" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff, StopTime = "4:03 PM", StopText = "1200 NW 12th St", RouteRunText = "Route 011 (ADMS_001 AM)", OperatorText = "", Seat = "7D" });

                // Same bounded, weekday-based scan generation as the earlier branches.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    DateTime y = DateTime.Now.AddDays(-i);
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
            else if (mStudentGuid == new Guid("AFBC0327-F670-E911-96A4-00155D1D7170"))
            {
                // Last student in this set, with two stops each way.
                StudentInfo = new StudentInfo() { FirstName = "Olivia", LastName = "Jones", School = "Oakcrest Elementary School", District = "Harbor Valley Unified", Grade = "Grade 5" };
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Pickup, StopTime = "8:03 AM", StopText = "1200 NW 12th St", RouteRunText = "Route 531 (OES_017 AM)", OperatorText = "", Seat = "2C" });
                ToSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolDropoff, StopTime = "8:27 AM", StopText = "Oakcrest Elementary School", RouteRunText = "Route 531 (OES_017 AM)", OperatorText = "", Seat = "2C" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.SchoolPickup, StopTime = "3:15 PM", StopText = "Oakcrest Elementary School", RouteRunText = "Route 531 (OES_017 PM)", OperatorText = "", Seat = "2C" });
                FromSchoolList.Add(new StudentStop() { StopType = BusStopTypeEnum.Dropoff, StopTime = "3:43 PM", StopText = "1200 NW 12th St", RouteRunText = "Route 531 (OES_017 PM)", OperatorText = "", Seat = "2C" });

                // Final copy of the scan loop, following the same day-count and cut-off rules as
                // the other five branches.
                int diff = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : (int)DateTime.Now.DayOfWeek;
                for (int i = 0; i < 5 && i < diff; i++)
                {
                    DateTime y = DateTime.Now.AddDays(-i);
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 24, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 24, 0), Address = "25 Maple Grove Rd" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(8, 46, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 8, 46, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(15, 35, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 15, 35, 0), Address = "Central High School" });
                    if (i == 0 && DateTime.Now.TimeOfDay < new TimeSpan(16, 4, 0)) { continue; }
                    StudentScanList.Add(new StudentScan() { EventTime = new DateTime(y.Year, y.Month, y.Day, 16, 4, 0), Address = "25 Maple Grove Rd" });
                }
            }
        }
    }
}
