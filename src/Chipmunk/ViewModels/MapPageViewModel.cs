/*
 * Drives the map page: it shows the selected student's stop, bus and school pins, the bus path, an
 * alert-radius circle and the ETA message. Data comes from the app-wide ETA list; OnAppearing
 * registers GetStudentsETAs with ETARefresher as the map's refresh task, so each refresh rebuilds
 * the picker names and redraws through UpdateMap. The name held in Student is the key
 * GetCurrentETA matches against the sorted ETAs, and every redraw clears and re-adds all pins and
 * elements. After drawing, a stop with a past serviced time may open the app rating modal once per
 * serviced time while the page is visible.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Chipmunk.Controls;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;

namespace Chipmunk.ViewModels;

public class MapPageViewModel : PageViewModel
{
    public ObservableCollection<string> StudentList { get => Get<ObservableCollection<string>>(); set => Set(value); }
    public bool StudentListEnabled { get => Get<bool>(); set => Set(value); }
    public string Student { get => Get<string>(); set => Set(value); }
    /// <summary>
    /// Setting the text also recomputes ETAVisible, so visibility follows every change.
    /// </summary>
    public string ETAText
    {
        get => Get<string>();
        set
        {
            Set(value);

            DetermineETAVisibility();
        }
    }
    public bool ETAVisible { get => Get<bool>(); set => Set(value); }
    private void DetermineETAVisibility()
    {
        // Hidden when the user setting hides ETAs or the text is empty.
        ETAVisible = !XamSettings.ChipmunkSettings.Value.HideETAs && !string.IsNullOrEmpty(ETAText);
    }
    public Color ETATextColor { get => Get<Color>(); set => Set(value); }
    public bool EditRadiusAvailable { get => Get<bool>(); set => Set(value); }

    /// <summary>
    /// Created once; its Pins and MapElements are cleared and rebuilt on every redraw.
    /// </summary>
    public CustomMap map { get; }
    /// <summary>
    /// GetStudentsETAs sets its selected index and StudentChangedCommand removes its focus.
    /// </summary>
    public Picker studentPicker;
    public bool ShowBus { get => Get<bool>(); set => Set(value); }
    /// <summary>
    /// Set from settings on each appearance, cleared on disappearance or once the rating modal has
    /// been launched.
    /// </summary>
    private bool IsAppRatingModalAvailableToShow { get => Get<bool>(); set => Set(value); }
    /// <summary>
    /// Remembers the serviced time last checked, so the rating check runs once per serviced time.
    /// </summary>
    private DateTime LastServicedDateTime { get => Get<DateTime>(); set => Set(value); }

    /// <summary>
    /// Sorted copy of the app's ETAs; GetCurrentETA searches it by student name.
    /// </summary>
    private List<IStudentETA> studentETAs { get; set; }

    public ICommand RefreshButtonClicked => new Command(RefreshMapCommand);
    public ICommand EditRadiusButtonClicked => new Command(EditRadiusCommand);
    public ICommand StudentChanged => new Command(StudentChangedCommand);
    public ICommand Help => new Command(HelpCommand);

    public MapPageViewModel()
    {
        studentPicker = new Picker();
        map = new CustomMap();
        // Starts framed on North America until a student's pins are drawn.
        map.MoveToRegion(MAUIMapUtilities.NorthAmerica);

        ShowBus = true;
        ETAText = "";
        ETATextColor = Colors.Red;
        StudentList = [];
        StudentListEnabled = true;

        studentETAs = new List<IStudentETA>();

        Student = "";

        ETAProperties.Instance.ShowRefreshCountdown = false;

        DetermineETAVisibility();
    }

    public async Task OnAppearing()
    {
        IsAppRatingModalAvailableToShow = (bool)XamSettings.AppRatingModalEnabled;
        StartCommand();
        try
        {
            XamSettings.SignedIn.Set(true);
            ShowBus = XamSettings.ShowBus;
            // Loads at once if the map has no refresh task yet or the app now holds more ETAs than
            // the picker lists; otherwise the refresh loop supplies updates.
            if (!ETARefresher.RefreshTasks.ContainsKey(RefreshPage.Map) || StudentList.Count < App.studentETAs.Count)
            {
                await GetStudentsETAs();
            }
            // Assigning by key replaces any earlier map task, so only one refresh callback is kept
            // before the loop resumes.
            ETARefresher.RefreshTasks[RefreshPage.Map] = GetStudentsETAs;
            ETARefresher.ResumeLoop();
            // With no ETAs the selection and map are wiped even when no load ran above.
            if (App.studentETAs.Count == 0) //no ETAs available, clear info from Map
            {
                Student = "";
                ETAText = "";
                map.MapElements.Clear();
                map.Pins.Clear();
            }
        }
        catch (Exception e)
        {
            Util.LogError(e);
        }
        finally
        {
            EndCommand();
        }
    }

    public void OnDisappearing()
    {
        IsAppRatingModalAvailableToShow = false;
    }

    private async Task GetStudentsETAs()
    {
        // The current name is saved before the list is replaced, so the same student can be
        // reselected after a refresh.
        string CurrStudent = Student;
        // Radius editing needs at least one ETA and the new ETA model.
        EditRadiusAvailable = App.studentETAs.Count > 0 && (bool)XamSettings.UsesNewETAs;
        studentETAs = App.GetSortedETAs();
        var studentNames = new ObservableCollection<string>();
        // The picker is disabled while the names are rebuilt and re-enabled only when there are
        // names.
        StudentListEnabled = false;
        foreach (var eta in studentETAs)
        {
            studentNames.Add(eta.StudentName);
        }
        if (studentNames.Count > 0)
        {
            StudentList = new ObservableCollection<string>(studentNames);
            StudentListEnabled = true;
            bool forceUpdateMap = true;
            // A previous name still present stays selected with the picker index untouched;
            // otherwise the first name is chosen. With names A and B, a selected B is kept, while
            // a selected C is replaced by A at index 0.
            if (CurrStudent != "")
            {
                var matchingETA = studentETAs.FirstOrDefault(s => s.StudentName == CurrStudent);
                if (matchingETA?.StudentName != null)
                {
                    forceUpdateMap = false;
                    Student = CurrStudent;
                }
            }
            if (forceUpdateMap)
            {
                if (StudentList.Count > 0)
                {
                    Student = StudentList[0];
                    studentPicker.SelectedIndex = 0;
                }
            }
            // Runs in both the kept and the reset case, redrawing for the selected student.
            UpdateMap();
        }
        else
        {
            // No students: show the unavailable message in red and reset the map to North America.
            StudentListEnabled = false;
            ETAText = Translations.ETAUnavailable;
            ETATextColor = Colors.Red;
            map.MapElements.Clear();
            map.Pins.Clear();
            map.MoveToRegion(MAUIMapUtilities.NorthAmerica);
        }

    }

    /// <summary>
    /// Refreshes all ETAs first, then recenters on the existing pins; it does not redraw them
    /// itself.
    /// </summary>
    protected async void RefreshMapCommand()
    {
        StartCommand();
        await ETARefresher.Refresh();
        if (studentETAs.Count > 0)
        {
            try
            {
                // The 100 m default applies unless the new ETA model supplies a per-stop radius.
                double radius = 100;
                IStudentETA? currSTudentETA = GetCurrentETA();
                if (currSTudentETA == null)
                {
                    Logger.Error("currSTudentETA is null");
                    map.MoveToRegion(MAUIMapUtilities.NorthAmerica);
                    // This early return skips the EndCommand at the end of the method, so it is
                    // called here.
                    EndCommand();
                    return;
                }
                else
                {
                    if ((bool)XamSettings.UsesNewETAs)
                    {
                        // With the new ETA model the ETA is cast to StudentETA2 and the radius is
                        // looked up by student and stop-run GUID.
                        radius = App.trackerSettings!.GetRadiusMeters(currSTudentETA.StudentGuid, ((StudentETA2)currSTudentETA).StopRunVGuid);
                    }
                }
                // With a single pin the view spans 1.2 times the radius, so 100 m gives 120 m;
                // with several pins null is passed and AutoSizeMap fits them.
                map.MoveToRegion(MAUIMapUtilities.AutoSizeMap(map.Pins.ToList(), map.Pins.Count == 1 ? Distance.FromMeters(radius * 1.2) : null));
            }
            catch (Exception e)
            {
                Util.LogError("RefreshMapCommand", e);
            }
        }
        else
        {
            map.MoveToRegion(MAUIMapUtilities.NorthAmerica);
        }

        EndCommand();
    }

    private IStudentETA? GetCurrentETA()
    {
        return studentETAs.FirstOrDefault(s => s.StudentName == Student);
    }

    protected async void EditRadiusCommand()
    {
        StartCommand();
        try
        {
            // Does nothing without the new ETA model; the finally still ends the command.
            if (!(bool)XamSettings.UsesNewETAs)
                return;

            var currStudentETA = (StudentETA2)GetCurrentETA()!; //EditRadius button only appears if newETAs are enabled

            if (!await Util.HasInternet())
            {
                await UIUtil.InfoPrompt(Translations.Error, Translations.NoInternetConnection);
                return;
            }
            // Opens the radius chooser for the selected student's stop run.
            await UIUtil.LaunchPage(new ChooseRadiusPage(currStudentETA.StudentGuid, currStudentETA.StopRunVGuid), false);
        }
        catch (Exception e)
        {
            Util.LogError("EditRadiusCommand()", e);
        }
        finally
        {
            EndCommand();
        }
    }

    protected void UpdateMap()
    {
        // Nothing is drawn while no student is selected.
        if (string.IsNullOrEmpty(Student))
            return;
        map.Pins.Clear();
        map.MapElements.Clear();

        // Student is set from the names in studentETAs by GetStudentsETAs, so a match is expected
        // here.
        IStudentETA selectedETA = GetCurrentETA()!;

        ETAText = selectedETA.ETAMessageText;
        ETATextColor = selectedETA.ETAMessageColour;

        // Pins are added in order stop, bus, school; the bus pin only when ShowBus is set.
        map.AddPinIfValid(selectedETA.StopLatitude, selectedETA.StopLongitude, "Stop Position");
        if (ShowBus)
            map.AddPinIfValid(selectedETA.BusLatitude, selectedETA.BusLongitude, "Bus Position");
        map.AddPinIfValid(selectedETA.SchoolLatitude, selectedETA.SchoolLongitude, "School Position");


        // With no pins there is nothing to frame, so the path, circle and zoom are skipped.
        if (map.Pins.Count == 0) //bus has no Position info and no stop or school info
            return;

        if (selectedETA.BusPathAvailable && ShowBus)
        {
            //Add a polyline to the map that represent the paths the bus has taken before

            Polyline busTravelPath = new();
            busTravelPath.StrokeColor = Colors.Red;
            busTravelPath.StrokeWidth = 12;

            // Each recorded bus point becomes a vertex of one red polyline of width 12.
            foreach (var path in selectedETA.BusPath)
            {
                busTravelPath.Geopath.Add(new Location(path.Latitude, path.Longitude));
            }
            map.MapElements.Add(busTravelPath);
        }

        // The circle around the stop is drawn only for the new ETA model, and the same radius sets
        // the single-pin zoom.
        double radius = 100;
        if ((bool)XamSettings.UsesNewETAs)
        {
            radius = App.trackerSettings!.GetRadiusMeters(selectedETA.StudentGuid, ((StudentETA2)selectedETA).StopRunVGuid);
            map.MapElements.Add(MAUIMapUtilities.MakeCircle(new Location(selectedETA.StopLatitude, selectedETA.StopLongitude), Distance.FromMeters(radius)));
        }
        map.MoveToRegion(MAUIMapUtilities.AutoSizeMap(map.Pins.ToList(), map.Pins.Count == 1 ? Distance.FromMeters(radius * 1.2) : null));

        // Checked only while the page is visible and the modal has not been launched this
        // appearance; a null serviced time compares false and is skipped.
        if (IsAppRatingModalAvailableToShow) 
        {
            var currETA = selectedETA as StudentETA2;
            if (currETA != null && currETA.ServicedTime < DateTime.Now)
            {
                CheckAndOpenAppRatingModal(currETA.ServicedTime!.Value);
            }
        }
    }

    private async void CheckAndOpenAppRatingModal(DateTime servicedTime)
    {
        // A repeated serviced time is ignored; the modal opens only when Util.IsAppRatingShown
        // returns true, and then no further checks run until the next appearance.
        if (servicedTime != LastServicedDateTime) 
        {
            LastServicedDateTime = servicedTime;
            if (Util.IsAppRatingShown())
            {
                IsAppRatingModalAvailableToShow = false;
                await UIUtil.LaunchModal(new AppRatingPopUp());
            }
        }
    }

    protected void StudentChangedCommand()
    {
        // Redraws for the newly selected name, then removes focus from the picker.
        UpdateMap();
        studentPicker.Unfocus();
    }
    protected async void HelpCommand()
    {
        // Opens help under the key "MapPage".
        await Util.LaunchHelp("MapPage");
    }
}
