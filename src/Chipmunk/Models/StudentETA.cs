/*
 * Builds a view model for one student's bus stop arrival from a service record and turns it into
 * display text, colours, icons and an expand state for a list row. The converting constructor
 * copies the record, sorts the bus path by time and maps an unavailable reason to a message. An
 * empty ETAUnavailableMessage means the ETA is usable, and ETAMessage, ExpectedTime and
 * ETAMessageColour all branch on it. Expanding a row goes through the ShowStudentETA command,
 * which needs listView to be set first. The comparison operators compare fields for equality and
 * order rows by expected arrival.
 */
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Chipmunk.Models
{
    public class StudentETA : INotifyPropertyChanged, IStudentETA
    {
        public Guid StudentGuid { get; set; }
        public string StudentName { get; set; }
        public string StopDescription { get; set; }
        public Guid StopGuid { get; set; }
        public bool StopSkipped { get; set; }
        public bool StopServiced { get; set; }
        public DateTime PlannedArrival { get; set; }
        public double SecondsDifferentFromPlanned { get; set; }
        public string ETAUnavailableMessage { get; set; }
        public double BusLatitude { get; set; }
        public double BusLongitude { get; set; }
        public float BusHeading { get; set; }
        public double StopLatitude { get; set; }
        public double StopLongitude { get; set; }
        public double SchoolLatitude { get; set; }
        public double SchoolLongitude { get; set; }
        public string SchoolStopDescription { get; set; }
        public string SchoolStopServicedText { get; set; }
        public ETAUnavailableReason ETAUnavailableReason { get; set; }
        public List<BusPathPoint> BusPath { get; set; }

        /// <summary>
        /// Backing field for Expanded, so the setter can raise change events that a plain
        /// auto-property would not.
        /// </summary>
        private bool _Expanded;
        public event PropertyChangedEventHandler PropertyChanged;
        public bool Expanded
        {
            get
            {
                return this._Expanded;
            }
            set
            {
                this._Expanded = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Expanded"));
                // ExpandIcon is computed from Expanded and raises no event of its own, so a bound
                // icon only refreshes because this second notification is sent here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExpandIcon"));
            }
        }
        /// <summary>
        /// Row list that ShowStudentETACommand rebinds after a toggle; it must be assigned before
        /// the command runs.
        /// </summary>
        public ListView listView { get; set; }

        /// <summary>
        /// True when either school stop string is non-empty; the toggle command uses it to decide
        /// whether a row may expand.
        /// </summary>
        public Boolean HasSchoolStopInfo
        {
            get
            {
                return !string.IsNullOrEmpty(SchoolStopServicedText) || !string.IsNullOrEmpty(SchoolStopDescription);

            }
        }

        public string ETAMessage
        {
            get
            {
                // A non-empty message means no ETA, and that text is shown as it stands.
                if (this.ETAUnavailableMessage != "")
                {
                    return this.ETAUnavailableMessage;
                }
                // Treats the stop as past once the expected arrival is more than 30 seconds behind
                // the clock; a past stop that was neither skipped nor serviced gets an empty
                // string.
                if (this.ExpectedArrival + new TimeSpan(0, 0, 30) < DateTime.Now)
                {
                    if (this.StopSkipped == true)
                    {
                        return Translations.StopSkipped;
                    }
                    if (this.StopServiced == true)
                    {
                        return Translations.StopAlreadyServiced + " (" + this.ExpectedArrival.ToString("h:mm tt") + ")";
                    }
                    return "";
                }
                // The due window runs from 60 seconds before to 30 seconds after the expected
                // arrival; for example, an expected 10:00:00 is due from 09:59:00 to 10:00:30.
                if (this.ExpectedArrival + new TimeSpan(0, 0, 30) >= DateTime.Now &&
                    this.ExpectedArrival - new TimeSpan(0, 0, 60) <= DateTime.Now)
                {
                    return Translations.BusDue + " (" + this.ExpectedArrival.ToString("h:mm tt") + ")";
                }

                var r = Translations.ETA + " ";

                // Adds 30 seconds so the whole minutes round half up. For an expected arrival at
                // 10:00:00 and a clock at 09:45:10, t is 14:50 + 0:30 = 15:20, which gives the ETA
                // label, "15", the minutes label and "(10:00 AM)".
                var t = this.ExpectedArrival - DateTime.Now + new TimeSpan(0, 0, 30);
                // Only the Hours and Minutes parts of t are shown. For t = 1:00:20 the result has
                // "1" and the hours label with no minute part, because Minutes is 0.
                if (t.Hours >= 1)
                {
                    r = r + t.Hours.ToString() + " " + Translations.Hours + " ";
                }
                // Outside the due window t is always above 90 seconds, so when Hours is 0 at least
                // one of these branches adds a count.
                if (t.Minutes > 1)
                {
                    r = r + t.Minutes.ToString() + " " + Translations.Minutes;
                }
                else if (t.Minutes == 1)
                {
                    r = r + t.Minutes.ToString() + " " + Translations.Minute;
                }

                return r + " (" + this.ExpectedArrival.ToString("h:mm tt") + ")";
            }
        }

        /// <summary>
        /// Always true, whatever the ETA state.
        /// </summary>
        public bool HasETA
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Seconds left until the expected arrival, negative once it has passed. It is the same sum
        /// as ExpectedArrival, taken away from the current time.
        /// </summary>
        public double ETATime
        {
            get
            {
                return (this.PlannedArrival.AddSeconds(this.SecondsDifferentFromPlanned) - DateTime.Now).TotalSeconds;
            }
        }

        /// <summary>
        /// Planned arrival moved by the signed offset; for example, 08:10:00 with an offset of -120
        /// gives 08:08:00.
        /// </summary>
        public DateTime ExpectedArrival {
            get {
                return (this.PlannedArrival + TimeSpan.FromSeconds(this.SecondsDifferentFromPlanned));
            }
        }
        public string ExpectedTime
        {
            get
            {
                if (ETAUnavailableMessage != "")
                {
                    return Translations.ETAUnavailable;
                }
                else
                {
                    return Translations.ExpectedArrival + ": " + this.ExpectedArrival.ToString("h:mm tt");
                }

            }
        }

        /// <summary>
        /// Looks up an OnPlatform&lt;ImageSource&gt; resource in the application resources by key;
        /// the cast throws if the key holds another type.
        /// </summary>
        public OnPlatform<ImageSource> ExpandIcon
        {
            get
            {

                var s = string.Empty;

                if (Expanded)
                {
                    s = "expandless";
                }
                else
                {
                    s = "expandmore";
                }

                return (OnPlatform<ImageSource>)Microsoft.Maui.Controls.Application.Current.Resources[s];
            }
        }

        public Color ETAMessageColour
        {
            get
            {
                if (!string.IsNullOrEmpty(ETAUnavailableMessage))
                {
                    return Colors.Red;
                }

                return Colors.Black;
            }
        }

        public string ETAMessageText
        {
            get
            {
                if (!string.IsNullOrEmpty(ETAUnavailableMessage))
                {
                    return ETAUnavailableMessage;
                }

                return ETAMessage;
            }
        }

        public bool BusPathAvailable
        {
            get
            {
                return BusPath != null && BusPath.Count > 0;
            }
        }

        /// <summary>
        /// Always empty, and HasStopAssignmentInfo is always false to match.
        /// </summary>
        public string StopAssignmentInfo
        {
            get
            {
                return "";
            }
        }

        public bool HasStopAssignmentInfo
        {
            get
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Null is equal only to null. BusPath and ETAUnavailableReason are not compared but
        /// Expanded is. ExpectedTime brings in both the formatted arrival and whether a message is
        /// set.
        /// </summary>
        public static bool operator ==(StudentETA a, StudentETA s)
        {
            if (a is null || s is null)
                return a is null && s is null;
            return a.StudentGuid == s.StudentGuid
                && a.StudentName == s.StudentName
                && a.StopDescription == s.StopDescription
                && a.StopGuid == s.StopGuid
                && a.StopSkipped == s.StopSkipped
                && a.StopServiced == s.StopServiced
                && a.PlannedArrival == s.PlannedArrival
                && a.SecondsDifferentFromPlanned == s.SecondsDifferentFromPlanned
                && a.ETAUnavailableMessage == s.ETAUnavailableMessage
                && a.BusLatitude == s.BusLatitude
                && a.BusLongitude == s.BusLongitude
                && a.BusHeading == s.BusHeading
                && a.StopLatitude == s.StopLatitude
                && a.StopLongitude == s.StopLongitude
                && a.SchoolLatitude == s.SchoolLatitude
                && a.SchoolLongitude == s.SchoolLongitude
                && a.ExpectedTime == s.ExpectedTime
                && a.Expanded == s.Expanded
                && a.SchoolStopDescription == s.SchoolStopDescription
                && a.SchoolStopServicedText == s.SchoolStopServicedText;

        }

        public static bool operator !=(StudentETA a, StudentETA s)
        {
            return !(a == s);
        }

        /// <summary>
        /// Orders by expected arrival, then by the offset, then by StudentGuid, then by StopGuid.
        /// Two records that tie on all four give false in both directions.
        /// </summary>
        public static bool operator <(StudentETA a, StudentETA s)
        {
            if (a.ExpectedArrival != s.ExpectedArrival)
            {
                return a.ExpectedArrival < s.ExpectedArrival;
            }

            // Reached only when the expected arrivals match, so a smaller offset, which means a
            // later planned time, sorts first.
            if (a.SecondsDifferentFromPlanned != s.SecondsDifferentFromPlanned)
            {
                return a.SecondsDifferentFromPlanned < s.SecondsDifferentFromPlanned;
            }

            if (a.StudentGuid != s.StudentGuid)
            {
                return a.StudentGuid.CompareTo(s.StudentGuid) < 0;
            }

            if (a.StopGuid != s.StopGuid)
            {
                return a.StopGuid.CompareTo(s.StopGuid) < 0;
            }

            return false;

        }

        public static bool operator >(StudentETA a, StudentETA s)
        {
            return s < a;
        }

        public static bool operator <=(StudentETA a, StudentETA s)
        {
            // Uses the field-wise ==, so two records can tie in ordering without being equal, and
            // then this returns false.
            return a < s || a == s;
        }

        public static bool operator >=(StudentETA a, StudentETA s)
        {
            return a > s || a == s;
        }

        public ICommand ShowStudentETA
        {
            get
            {
                // Builds a new Command on each read; the bound row passes itself as the parameter.
                return new Command<StudentETA>(ShowStudentETACommand);
            }
        }

        private void ShowStudentETACommand(StudentETA SelectedETA)
        {
            // Expands only when the target is collapsed and this instance has school stop info;
            // otherwise it collapses. A row without school stop info therefore never stays
            // expanded.
            SelectedETA.Expanded = (!SelectedETA.Expanded && HasSchoolStopInfo) ? true : false;

            var src = listView.ItemsSource;
            // Clearing and then restoring the same ItemsSource makes the ListView rebuild its
            // rows, so row heights follow the new Expanded state.
            this.listView.ItemsSource = null;
            this.listView.ItemsSource = src;
        }


        public StudentETA()
        {

        }

        public StudentETA(Ralriren.Apps.Shared.Services.BPInfo.Models.StudentETA se)
        {

            this.StudentGuid = se.StudentGuid;
            this.StudentName = se.StudentName;
            this.StopDescription = se.StopDescription;
            this.StopGuid = se.StopGuid;
            this.StopSkipped = se.StopSkipped;
            this.StopServiced = se.StopServiced;
            this.PlannedArrival = se.PlannedStopArrival;
            this.SecondsDifferentFromPlanned = se.SecondsDifferentFromPlanned;
            this.StopLatitude = se.StopLatitude;
            this.StopLongitude = se.StopLongitude;
            this.SchoolLatitude = se.SchoolLatitude;
            this.SchoolLongitude = se.SchoolLongitude;
            this.BusLatitude = se.BusLatitude;
            this.BusLongitude = se.BusLongitude;
            this.BusHeading = se.BusHeading;
            this.SchoolStopDescription = se.SchoolStopDescription;
            this.SchoolStopServicedText = se.SchoolStopServicedText;
            this.ETAUnavailableReason = se.UnavailableReason;
            // Always a list, empty when the record has no path, so BusPathAvailable never sees
            // null for objects built here.
            this.BusPath = new List<BusPathPoint>();
            if (se.BusPath != null)
            {
                foreach (Ralriren.Apps.Shared.Services.BPInfo.Models.BusPathPoint bpp in se.BusPath)
                {
                    this.BusPath.Add(new BusPathPoint(bpp));
                }
                // Sorts the converted points by ascending Time, because the source order is not
                // relied on.
                this.BusPath.Sort((lhs, rhs) => lhs.Time.CompareTo(rhs.Time));
            }
            // Runs while nothing has subscribed yet, so no change events reach a view here.
            this.Expanded = false;

            // An available ETA still takes the message branch when the reason is
            // TooFarFromBusStop, and ends up with the too-far message.
            if (se.ETAAvailable && se.UnavailableReason != ETAUnavailableReason.TooFarFromBusStop)
            {
                this.ETAUnavailableMessage = "";
            }
            else
            {
                switch (se.UnavailableReason)
                {
                    case ETAUnavailableReason.Unknown:
                        this.ETAUnavailableMessage = Translations.ETAUnavailable;
                        break;
                    case ETAUnavailableReason.BusNotReporting:
                        this.ETAUnavailableMessage = Translations.ETAUnavailableBusNotReporting;
                        break;
                    case ETAUnavailableReason.NotScheduledToRun:
                        this.ETAUnavailableMessage = Translations.ETAUnavailableBusNotScheduled;
                        break;
                    case ETAUnavailableReason.RouteFinished:
                        this.ETAUnavailableMessage = Translations.ETAUnavailableRouteFinished;
                        break;
                    case ETAUnavailableReason.TooFarFromBusStop:
                        // Logged as an error because this reason is not expected on this path, but
                        // the user still gets the too-far text.
                        Logger.Error("ETA1 given toofarfrombusstop error?");
                        this.ETAUnavailableMessage = Translations.BusIsTooFarAwayForETA;
                        break;

                    // Reasons added to the enum later fall back to the generic unavailable text,
                    // with a warning that names the value.
                    default:
                        Logger.Warn("Unrecognized ETA Reason" + se.UnavailableReason.ToString());
                        this.ETAUnavailableMessage = Translations.ETAUnavailable;
                        break;
                }
            }
        }
    }
}
