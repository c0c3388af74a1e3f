/*
 * Lets the user choose a student and one of that student's stops. The stop's radius is drawn as a
 * circle on a map, together with stop and school pins. The radius is edited through a 0–100
 * slider, rescaled to the meter limits for the tracker's distance unit. OnAppearing loads
 * RadiusSetting from App.trackerSettings once per instance, records the distance unit and fills
 * the pickers. StopChangedCommand then supplies the circle and positions that the slider and the
 * map act on. SliderResized turns a slider position into a rounded radius, updating the label and
 * the circle. Save writes that radius to the selected stop and Save All writes it to every stop;
 * both persist through RadiusSetting.Save.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Chipmunk.Controls;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Primitives;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Chipmunk.ViewModels
{
    public class ChooseRadiusViewModel : PageViewModel
    {
        #region private fields

        private RadiusSetting radiussettings;
        private TurnsDistanceUnit distUnit;

        /// <summary>
        /// Set only after a load succeeds; with radiussettings, it makes later OnAppearing calls
        /// skip reloading.
        /// </summary>
        private bool dataLoaded;
        /// <summary>
        /// The two preselected ids take effect only when both are supplied.
        /// </summary>
        private Guid? preSelectedStudent;
        private Guid? preSelectedStop;

        /// <summary>
        /// Fixed slider range; real radii are mapped into it by GetSliderValue and out of it by
        /// ScaleSliderValue.
        /// </summary>
        private const double sliderMin = 0;
        private const double sliderMax = 100;

        #endregion

        #region public fields

        /// <summary>
        /// Created here rather than by the view; the selection code writes SelectedIndex and
        /// SelectedItem on them directly.
        /// </summary>
        public Picker studentPicker { get; private set; }
        public Picker stopPicker { get; private set; }
        public ObservableCollection<string> StudentList { get { return Get<ObservableCollection<string>>(); } set { Set(value); } }
        public bool StudentListEnabled { get { return Get<bool>(); } set { Set(value); } }
        public ObservableCollection<string> StopList { get { return Get<ObservableCollection<string>>(); } set { Set(value); } }
        public bool StopListEnabled { get { return Get<bool>(); } set { Set(value); } }
        public string Student { get { return Get<string>(); } set { Set(value); } }
        public string Stop { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Bound slider position. SetSliderValue clamps it to 0–100, and
        /// RadiusSliderValueChangedCommand passes it to SliderResized.
        /// </summary>
        public double radiusSliderValue { get { return Get<double>(); } set { Set(value); } }
        public string RadiusLabel { get { return Get<string>(); } set { Set(value); } }

        #endregion

        #region public commands

        public ICommand StudentChanged => new Command(StudentChangedCommand);
        public ICommand StopChanged => new Command(StopChangedCommand);
        public ICommand Help => new Command(HelpCommand);
        public ICommand Info => new Command(InfoCommand);

        public ICommand SaveButtonClicked => new Command(SaveButtonClickedCommand);
        public ICommand SaveAllButtonClicked => new Command(SaveAllButtonClickedCommand);

        public ICommand RadiusSliderValueChanged => new Command(RadiusSliderValueChangedCommand);

        #endregion

        #region maps fields

        public CustomMap map { get; set; }
        /// <summary>
        /// An empty circle until StopChangedCommand replaces it with the selected stop's circle.
        /// </summary>
        private Circle circle { get; set; }
        private Location StopPosition { get; set; }
        private Location SchoolPosition { get; set; }

        /// <summary>
        /// Holds the last value passed to SliderResized.
        /// </summary>
        public double SliderValue { get; set; }

        // This is used to ensure we can only send one "Large radius" info message
        static bool DisplayLargeRadiusWarning = true;

        /// <summary>
        /// Static, so it is shared by all instances of this view model.
        /// </summary>
        private static double? htReq = null;

        #endregion

        #region constructor
        public ChooseRadiusViewModel(Guid? studentGuid = null, Guid? bsrvGuid = null)
        {
            this.preSelectedStudent = studentGuid;
            this.preSelectedStop = bsrvGuid;

            map = new(); // initialise map
            studentPicker = new();
            stopPicker = new();

            // The first instance records its new map's Height; later instances apply that stored
            // value as HeightRequest.
            if (htReq == null)
                htReq = map.Height;
            else
                map.HeightRequest = htReq.Value;
            
            map.MoveToRegion(MAUIMapUtilities.NorthAmerica);

            
            StudentList = new ObservableCollection<string>();
            StudentListEnabled = true;
            Student = "";

            StopList = new ObservableCollection<string>();
            StopListEnabled = true;
            Stop = "";

            circle = new Circle(); // initialise circle
            this.dataLoaded = false;
        }                

        #endregion

        #region public methods

        /// <summary>
        /// Both limits depend on distUnit, which keeps its default value until OnAppearing reads it
        /// from the tracker settings.
        /// </summary>
        private double ScaledMax { get { return Ralriren.Apps.Shared.Models.TrackerSettings.GetMaximumRadiusMeters(this.distUnit); } }
        private double ScaledMin { get { return Ralriren.Apps.Shared.Models.TrackerSettings.GetMinimumRadiusMeters(this.distUnit); } }

        /// <summary>
        /// Clamps a meter value into [ScaledMin, ScaledMax]; for example, with a maximum of 5000, a
        /// value of 6000 becomes 5000.
        /// </summary>
        private double ApplyLimits(double dist)
        {
            if (dist > ScaledMax)
                return ScaledMax;
            else if (dist < ScaledMin)
                return ScaledMin;
            
            return dist;
        }

        // Takes a value on the slider and scales it to a Distance
        public Distance ScaleSliderValue(double sliderValue)
        {
            // Maps the slider range [sliderMin, sliderMax] onto [ScaledMin, ScaledMax].
            // GetSliderValue makes the reverse call with the two ranges swapped.
            return Distance.FromMeters(Ralriren.Apps.Shared.Utilities.Utilities.ReScaleValue(sliderValue, sliderMax, sliderMin, this.ScaledMax, this.ScaledMin));
        }

        // Takes a value in meters and scales it to a displayed value on the slider (in radius display units)
        public double GetSliderValue(Distance radius)
        {
            return Ralriren.Apps.Shared.Utilities.Utilities.ReScaleValue(radius.Meters, this.ScaledMax, this.ScaledMin, sliderMax, sliderMin);
        }

        /// <summary>
        /// Works in order: scale the slider value to meters, clamp it, convert it to the display
        /// unit, then round and format it. The label and the circle both take the rounded value, so
        /// the drawn radius matches the text.
        /// </summary>
        public async void SliderResized(double newSliderValue)
        {
            // The flag is static, so the large-radius prompt appears at most once across all
            // instances. Because it is awaited, the radius update below waits for the prompt to
            // return.
            if(newSliderValue > 90.0 && DisplayLargeRadiusWarning)
            {
                DisplayLargeRadiusWarning = false;// Only show the warning once
                await UIUtil.InfoPrompt(Translations.EditRadius, Translations.ChoosingALargerRadius);
            }

            SliderValue = newSliderValue;

            var turnsDisplayUnits = new TurnsDisplayUnits(this.distUnit, TimeUnit.Minutes, 0);
            
            var newRadiusMeters = ScaleSliderValue(SliderValue).Meters;
            newRadiusMeters = ApplyLimits(newRadiusMeters);

            double newRadiusDisplayUnit = TurnsDisplayUnits.FromMetresToUnit(turnsDisplayUnits.TurnsDistanceUnit, newRadiusMeters);
            
            var success = turnsDisplayUnits.RoundAndFormatDistance(newRadiusDisplayUnit, out var newRadius, out var radiusString);
            this.RadiusLabel = radiusString;
            // The circle radius is assigned whether or not rounding succeeded; failure only adds a
            // debug prompt showing the unrounded value.
            circle.Radius = newRadius;
            
            if(!success)
            {
                await UIUtil.DebugPrompt(newRadiusDisplayUnit.ToString());
            }

            UpdateMap(true);
        }

        /// <summary>
        /// Clamps before storing; for example, 120 becomes 100 and -5 becomes 0.
        /// </summary>
        public void SetSliderValue(double newSliderValue)
        {
            if (newSliderValue > sliderMax) newSliderValue = sliderMax;
            if (newSliderValue < sliderMin) newSliderValue = sliderMin;
            this.radiusSliderValue = newSliderValue;
        }

        /// <summary>
        /// Rebuilds every pin and map element from scratch, then re-centres the view only when
        /// UpdateView is true.
        /// </summary>
        public void UpdateMap(bool UpdateView = false)
        {
            if(map == null)
            {
                Logger.Error("UpdateMap() map is null");
                return;
            }

            try
            {
                map.MapElements.Clear();
                map.Pins.Clear();

                MAUIMapUtilities.AddPinIfValid(map, this.StopPosition, "Stop Position");
                MAUIMapUtilities.AddPinIfValid(map, this.SchoolPosition, "School Position");
                
                // Pins have already been added at this point, so a null circle leaves the map
                // showing pins only.
                if (circle == null)
                {
                    Logger.Error("UpdateMap() circle is null");
                    return;
                }

                map.MapElements.Add(circle);

                if (UpdateView && map != null)
                {
                    // Pads the view beyond the circle; for example, a 1000 m radius gives 1500 m.
                    double maxMeters = circle.Radius.Meters * 1.5; // Extend view to show radius circle

                    var pins = map.Pins.ToList();
                    // The padded distance is passed only when exactly one pin exists; with any
                    // other pin count, null is passed.
                    Distance? maxDistance = (this.map.Pins.Count == 1) ? Distance.FromMeters(maxMeters) : null;

                    this.map.MoveToRegion(MAUIMapUtilities.AutoSizeMap(pins, maxDistance));
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Failed to UpdateMap", ex);
            }
        }

        #endregion

        #region public actions

        /// <summary>
        /// The internet check runs before StartCommand, so no command is started when it fails. The
        /// early return inside try still reaches EndCommand.
        /// </summary>
        public async Task OnAppearing()
        {
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            StartCommand();
            try
            {
                if (this.dataLoaded && this.radiussettings != null)
                    return;

                // We could have gotten here from another page on a new session
                // Check if data is loaded, if not PATCH required, reset trackerSettings
                await App.SafetyCheckTrackerSettings();

                // Replaces radiussettings and distUnit from the checked tracker settings before
                // the pickers are filled.
                this.radiussettings = await RadiusSetting.LoadFromSettings(App.trackerSettings);
                this.distUnit = App.trackerSettings.DistanceUnit;
                this.GetStudentsAndStops();

                this.dataLoaded = true;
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

        #endregion

        #region private actions

        /// <summary>
        /// Returns early with a warning when there are no student stops, leaving both lists as they
        /// were.
        /// </summary>
        private void GetStudentsAndStops()
        {
            if (!this.radiussettings.studentStops.Any())
            {
                Logger.Warn("got into radius page with no students or stops");
                return;
            }

            this.StudentList.Clear();
            this.StopList.Clear();
            foreach (StudentStops s in this.radiussettings.studentStops)
            {
                this.StudentList.Add(s.studentName);
                // Compares by name, so a later student with the same name as the first also adds
                // its stops to StopList.
                if (s.studentName == this.StudentList[0])
                {
                    foreach (StopWithRadius sr in s.stops)
                    {
                        this.StopList.Add(sr.stopName);
                    }
                }
            }

            // With both ids present, Student and Stop are set by lookup, and the pickers'
            // SelectedIndex is left alone.
            if (this.preSelectedStudent.HasValue && this.preSelectedStop.HasValue)
            {
                this.Student = this.radiussettings.GetStudent(this.preSelectedStudent.Value);
                this.Stop = this.radiussettings.GetStopName(this.preSelectedStudent.Value, this.preSelectedStop.Value);
            }
            else
            {
                this.Student = this.StudentList[0];
                studentPicker.SelectedIndex = 0;
                // A first student with no stops leaves no stop to select.
                if (this.StopList.Count > 0)
                {
                    this.Stop = this.StopList[0];
                    stopPicker.SelectedIndex = 0;
                }
            }

            this.StudentListEnabled = true;
            this.StopListEnabled = true;

            // The circle here is still whatever StopChangedCommand last set, possibly the empty
            // one from the constructor.
            this.UpdateMap(true);
        }

        protected void RadiusSliderValueChangedCommand()
        {
            this.SliderResized(radiusSliderValue);
        }

        /// <summary>
        /// Rebuilds StopList from every entry whose name matches the selected student, then selects
        /// the first stop.
        /// </summary>
        protected void StudentChangedCommand()
        {
            if (this.Student != null)
            {
                this.studentPicker.SelectedItem = this.Student;

                // update Stop Parent.List
                this.StopList.Clear();
                foreach (StudentStops itm in this.radiussettings.studentStops)
                {
                    if (itm.studentName == this.Student)
                    {
                        foreach (StopWithRadius s in itm.stops)
                        {
                            this.StopList.Add(s.stopName);
                        }
                    }
                }

                // A student with no stops returns here, so Stop keeps its previous value.
                if (this.StopList.Count == 0)
                    return;
                this.Stop = this.StopList[0];
                this.stopPicker.SelectedItem = this.Stop;
            }

        }

        /// <summary>
        /// Looks up the chosen stop and replaces the circle and both pins. After redrawing, it
        /// moves the slider to the position that matches the stop's stored radius.
        /// </summary>
        protected void StopChangedCommand()
        {
            if (!string.IsNullOrEmpty(this.Stop))
            {
                StopWithRadius stop = this.radiussettings.GetStop(this.Student, this.Stop);
                this.circle = stop.GetCircle();
                this.StopPosition = stop.stop;
                this.SchoolPosition = stop.schoolStop;
                this.UpdateMap(true);

                SetSliderValue(this.GetSliderValue(circle.Radius));
            }
        }

        /// <summary>
        /// Writes the current circle radius to the selected student's selected stop, then saves the
        /// settings.
        /// </summary>
        protected async void SaveButtonClickedCommand()
        {
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            StartCommand();
            var startTime = DateTime.Now;
            try
            {
                if (circle == null)
                {
                    Logger.Error("SaveButtonClickedCommand called with null circle");
                    return;
                }

                //Change internal value
                radiussettings.SetRadius(Student, Stop, circle.Radius.Meters);
                //Apply results to API
                await radiussettings.Save(App.trackerSettings);

                // Pads the save to at least 200 ms; for example, a save taking 50 ms waits a
                // further 150 ms, while one taking 300 ms waits nothing.
                var timeTaken = (DateTime.Now - startTime).TotalMilliseconds;
                var delay = Math.Max(0, 200 - timeTaken);
                if (delay > 0)
                {
                    await Task.Delay((int)delay);
                }
            }
            catch (Exception ex)
            {
                Util.LogError("SaveButtonClickedCommand", ex);
                await UIUtil.ExpandableInfoPrompt(
                    Translations.Error,
                    Translations.FailedToSave,
                    ex.Message
                );
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Same flow as SaveButtonClickedCommand, except the current radius is written to every
        /// stop through SetAllRadii.
        /// </summary>
        protected async void SaveAllButtonClickedCommand()
        {
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            StartCommand();
            var startTime = DateTime.Now;
            try
            {
                if (circle == null)
                {
                    Logger.Error("SaveAllButtonClickedCommand called with null circle");
                    return;
                }

                //Change Internal Value
                radiussettings.SetAllRadii(circle.Radius.Meters);
                //Apply results to API
                await radiussettings.Save(App.trackerSettings);

                var timeTaken = (DateTime.Now - startTime).TotalMilliseconds;
                var delay = Math.Max(0, 200 - timeTaken);
                if (delay > 0)
                {
                    await Task.Delay((int)delay);
                }
            }
            catch (Exception ex)
            {
                Util.LogError("SaveAllButtonClickedCommand", ex);
                await UIUtil.ExpandableInfoPrompt(
                    Translations.Error,
                    Translations.FailedToSave,
                    ex.Message
                );
            }
            finally
            {
                EndCommand();
            }
        }

        protected async void HelpCommand()
        {
            await Util.LaunchHelp("ChooseRadiusPage");
        }

        /// <summary>
        /// Brackets the info prompt with StartCommand and EndCommand, so EndCommand runs only after
        /// the prompt returns.
        /// </summary>
        protected async void InfoCommand()
        {
            StartCommand();
            await UIUtil.InfoPrompt(
                Translations.EditRadius,
                Translations.YouCanEditTheRadius
            );
            EndCommand();
        }

        #endregion

    }
}
