/*
 * Holds one subscriber's stored settings and student stops, and can flatten itself into a
 * string-keyed dictionary through reflection. ChipmunkStudentStop records one student's stop with
 * its text, coordinates and schedule.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class ChipmunkUserSettings
  {
    public Guid SubscriberGuid { get; set; }
    public DateTime CreateDate { get; set; }
    public DateTime LastLoginDate { get; set; }
    public bool AlertNotifications { get; set; }
    public bool RadiusNotifications { get; set; }
    public bool RadiusUnitMetric { get; set; }
    public List<ChipmunkStudentStop> StudentStops { get; set; }
    public Dictionary<Guid, bool> OneSignalSubscriptions { get; set; }
    public Dictionary<Guid, Dictionary<Guid, int>> RadiusDistance { get; set; }

    /// <summary>
    /// Reads every public instance property and stores its current value under the property name
    /// prefixed with "UserSettings_", so a new property shows up without editing this method; for
    /// example RadiusUnitMetric becomes the key "UserSettings_RadiusUnitMetric".
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
      var Rval = new Dictionary<string, object>();
      foreach (PropertyInfo pinfo in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
      {
        Rval[$"UserSettings_{pinfo.Name}"] = pinfo.GetValue(this);
      }
      return Rval;
    }
  }

  public class ChipmunkStudentStop
  {
    public Guid StudentGuid { get; set; }
    public Guid BusStopRunV { get; set; }
    public string StopText { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string StopSchedule { get; set; }
  }
}
