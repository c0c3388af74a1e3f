/*
 * Wraps a service-layer student ETA record as a bindable MAUI item. The constructor copies the
 * record's fields, converts the bus path and sorts it by time. It then fixes the ETA message once,
 * using a radius taken from tracker settings. Computed properties turn the copied values into
 * text, colours, an arrival time and an icon for the list row. Operators order items by ETATime
 * and then by their GUIDs, and the ShowStudentETA command toggles a row's Expanded state and then
 * reloads the shared listView so the rows redraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;

using Microsoft.Maui.Graphics;

namespace Chipmunk.Models
{
    public class StudentETA2 : INotifyPropertyChanged, IStudentETA
    {

        /// <summary>
        /// Assigned only in the constructor; HasETAError, ETAMessageText and ETAMessageColour all
        /// read it, so later changes to ETATime or the bus position do not change the message.
        /// </summary>
        private ETAMessage ETAMessage;

        public Guid StudentGuid { get; set; }

        public string StudentName { get; set; }

        public string StopDescription { get; set; }

        public Guid StopGuid { get; set; }

        public Guid StopRunVGuid { get; set; }

        public double BusLatitude { get; set; }

        public double BusLongitude { get; set; }

        public int BusHeading { get; set; }

        public DateTime? ServicedTime { get; set; }

        public bool DefinitelyServiced { get; set; }

        public double StopLatitude { get; set; }

        public double StopLongitude { get; set; }

        public double SchoolLatitude { get; set; }

        public double SchoolLongitude { get; set; }

        public string SchoolStopDescription { get; set; }

        public string SchoolStopServicedText { get; set; }

        /// <summary>
        /// HasETA is true only when this is above zero, and ExpectedArrival adds it to the current
        /// clock on every read; for example, 90 read at 08:00:00 gives 08:01:30.
        /// </summary>
        public double ETATime { get; set; } //number of seconds from now

        public ETAUnavailableReason ETAUnavailableReason { get; set; }

        public List<BusPathPoint> BusPath { get; set; }
        public string AVLVehicleID { get; set; }
        public string RouteID { get; set; }

        private bool _Expanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Expanded
        {
            set
            {
                // Both notifications are raised, even when the value is unchanged, because
                // ExpandIcon is derived from Expanded and bound views must refetch it too.
                _Expanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Expanded)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExpandIcon)));
            }
            get { return _Expanded; }
        }

        /// <summary>
        /// ShowStudentETA2Command reads this to refresh the rows, so it has to be assigned before
        /// the command runs.
        /// </summary>
        public Microsoft.Maui.Controls.ListView listView { get; set; }

        public bool HasSchoolStopInfo
        {
            // True when either school-stop text is non-empty; ShowStudentETA2Command only lets an
            // item expand when this is true.
            get { return !String.IsNullOrEmpty(SchoolStopServicedText) || !String.IsNullOrEmpty(SchoolStopDescription); }
        }
        public bool HasETA
        {
            get
            {
                return ETATime > 0;
            }
        }

        public DateTime ExpectedArrival
        {
            get
            {
                return DateTime.Now + TimeSpan.FromSeconds(ETATime);
            }
        }

        public Microsoft.Maui.Controls.OnPlatform<Microsoft.Maui.Controls.ImageSource> ExpandIcon
        {
            get
            {
                string iconName = String.Empty;
                if (Expanded)
                {
                    iconName = "expandless";
                }
                else
                {
                    iconName = "expandmore";
                }

                // Expects the application resources to hold an OnPlatform<ImageSource> under both
                // keys.
                return (Microsoft.Maui.Controls.OnPlatform<Microsoft.Maui.Controls.ImageSource>)Microsoft.Maui.Controls.Application.Current.Resources[iconName];
            }
        }


        public string StopAssignmentInfo
        {
            get
            {
                // A null part concatenates as empty: RouteID "12" with no vehicle gives "Route: 12
                // - Vehicle: ", which is why HasStopAssignmentInfo only needs one of the two
                // values.
                return "Route: " + this.RouteID + " - Vehicle: " + this.AVLVehicleID;
            }
        }

        public bool HasStopAssignmentInfo
        {
            get
            {
                return !String.IsNullOrEmpty(RouteID) || !String.IsNullOrEmpty(AVLVehicleID);
            }
        }

        public bool HasETAError { get => ETAMessage.IsError; }

        public string ETAMessageText { get => ETAMessage.Message; }

        public Color ETAMessageColour
        {
            get
            {
                return (ETAMessage.IsError) ? Colors.Red : Colors.Black;
            }
        }

        public bool BusPathAvailable
        {
            // False for both a null and an empty path; the constructor leaves an empty list when
            // the source has no path.
            get { return BusPath != null && BusPath.Count > 0; }
        }

        public bool BusWithinRadius(double radius)
        {
            // The comparison is strict, so a bus exactly on the radius counts as outside.
            return DistanceUtil.DistanceMeters(this.StopLatitude, this.StopLongitude, this.BusLatitude, this.BusLongitude) < radius;
        }


        #region Overides EQUALS and == for the Sort sorting functions work

        /// <summary>
        /// Overides EQUALS for the Array.Sort()
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // Equals and GetHashCode keep reference identity. Two separate items with identical
            // fields are therefore == but not Equals.
            return base.Equals(obj);
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();

        }

        public static bool operator ==(StudentETA2 a, StudentETA2 s)
        {
            // Null is equal only to null (compared before any field is read).
            if (a is null || s is null)
                return a is null && s is null;
            // BusPath, ETAUnavailableReason, AVLVehicleID, RouteID and the message are not
            // compared, while Expanded is. A NaN coordinate or ETATime makes two items unequal.
            return (a.StudentGuid == s.StudentGuid
                    && a.StudentName == s.StudentName
                    && a.StopDescription == s.StopDescription
                    && a.StopGuid == s.StopGuid
                    && a.StopRunVGuid == s.StopRunVGuid
                    && a.BusLatitude == s.BusLatitude
                    && a.BusLongitude == s.BusLongitude
                    && a.BusHeading == s.BusHeading
                    && a.ServicedTime == s.ServicedTime
                    && a.DefinitelyServiced == s.DefinitelyServiced
                    && a.StopLatitude == s.StopLatitude
                    && a.StopLongitude == s.StopLongitude
                    && a.SchoolLatitude == s.SchoolLatitude
                    && a.SchoolLongitude == s.SchoolLongitude
                    && a.Expanded == s.Expanded
                    && a.SchoolStopDescription == s.SchoolStopDescription
                    && a.SchoolStopServicedText == s.SchoolStopServicedText
                    && a.ETATime == s.ETATime);
        }

        public static bool operator !=(StudentETA2 a, StudentETA2 s)
        {
            // Defined through == so both operators always disagree, including for nulls.
            return !(a == s);
        }

        /// <summary>
        /// Compares <c>a</c> and <c>s</c> to determine which one is less. For the sort function, we want to sort by
        /// the earliest eta.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool operator <(StudentETA2 a, StudentETA2 s)
        {
            // Orders by arrival time, then StudentGuid, then StopGuid. Items that tie on all three
            // return false both ways, so the order stays strict for sorting. The arrival times are
            // compared through ETATime, which orders them the same without reading the clock twice.
            if (a.ETATime != s.ETATime)
            {
                // The lowest seconds-from-now value sorts first; a value of zero or below sorts
                // ahead of any positive ETA.
                return a.ETATime < s.ETATime;
            }
            else if (a.StudentGuid != s.StudentGuid)
            {
                return a.StudentGuid.CompareTo(s.StudentGuid) < 0;
            }
            else if (a.StopGuid != s.StopGuid)
            {
                return a.StopGuid.CompareTo(s.StopGuid) < 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares <c>a</c> and <c>s</c> to determine which one is greater. For the sort function, we want to sort by
        /// the earliest eta.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool operator >(StudentETA2 a, StudentETA2 s)
        {
            // Swapping the arguments reuses the single ordering in <, so > and < cannot contradict
            // each other.
            return s < a;
        }

        public static bool operator <=(StudentETA2 a, StudentETA2 s)
        {
            // Because == checks more fields than <, two items tied on ETATime, StudentGuid and
            // StopGuid but differing in, say, BusHeading give false for <= in both directions.
            return a < s || a == s;
        }
        public static bool operator >=(StudentETA2 a, StudentETA2 s)
        {
            return a > s || a == s;
        }



        public ICommand ShowStudentETA
        {
            get
            {
                // A new Command is built on each read. It receives the tapped item as its
                // parameter, while this instance supplies listView and HasSchoolStopInfo.
                return new Microsoft.Maui.Controls.Command<StudentETA2>(ShowStudentETA2Command);

            }
        }

        private void ShowStudentETA2Command(StudentETA2 SelectedETA)
        {

            // An open item always closes. A closed item opens only if this instance has
            // school-stop info: false with info present becomes true, but without info it stays
            // false.
            SelectedETA.Expanded = !SelectedETA.Expanded && HasSchoolStopInfo;

            var items = this.listView.ItemsSource;
            // Clearing and reassigning the same ItemsSource makes the ListView rebuild its rows,
            // so the changed row height and icon show.
            this.listView.ItemsSource = null;
            this.listView.ItemsSource = items;
        }

        #endregion

        public StudentETA2(Ralriren.Apps.Shared.Services.BPInfo.Models.StudentETA2 se)
        {
            this.StudentGuid = se.StudentGuid;
            this.StudentName = se.StudentName;
            this.StopDescription = se.StopDescription;
            this.StopGuid = se.StopGuid;
            this.StopRunVGuid = se.StopRunVGuid;
            this.StopLatitude = se.StopLatitude;
            this.StopLongitude = se.StopLongitude;
            this.SchoolLatitude = se.SchoolLatitude;
            this.SchoolLongitude = se.SchoolLongitude;
            this.BusLatitude = se.BusLatitude;
            this.BusLongitude = se.BusLongitude;
            this.BusHeading = se.BusHeading;
            this.SchoolStopDescription = se.SchoolStopDescription;
            this.SchoolStopServicedText = se.SchoolStopServicedText;
            this.ETATime = se.ETATime;
            // Starts empty so BusPath is never null, even when the source record has no path.
            this.BusPath = new List<BusPathPoint>();

            this.ServicedTime = se.ServicedTime;
            this.DefinitelyServiced = se.DefinitelyServiced;
            this.ETAUnavailableReason = se.UnavailableReason;
            this.AVLVehicleID = se.AVLVehicleID;
            this.RouteID = se.RouteID;

            if (se.BusPath != null)
                this.BusPath = se.BusPath.Select(x => new BusPathPoint(x)).OrderBy(x => x.Time).ToList();

            // Raises PropertyChanged, but nothing can be subscribed yet during construction.
            this.Expanded = false;

            // This 1500-metre default is used whenever the tracker settings or their data are not
            // loaded.
            int radius = 1500;

            if (App.trackerSettings != null && App.trackerSettings.data != null)
                radius = App.trackerSettings.GetRadiusMeters(this.StudentGuid, this.StopRunVGuid, true);

            // The message is worked out once here from the source record and the radius, and it is
            // not recalculated afterwards.
            this.ETAMessage = se.DetermineETAMessage(radius);
        }

    }
}
