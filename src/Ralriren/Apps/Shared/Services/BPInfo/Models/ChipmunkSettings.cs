using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  /// <summary>
  /// Per-client feature switches, with defaults used for any value the server leaves out.
  /// </summary>
  public class ChipmunkSettings
  {
    public bool ParentMessagesEnabled { get; set; } = false; // allow messages to parents of specific students?
    public bool ShowStudentScans { get; set; } = false;
    public bool ShowStudentSeat { get; set; } = false;
    public bool UseBPProContacts { get; set; } = false;
    public bool AllowAddStudent { get; set; } = true;
    public bool ShowBusLocation { get; set; } = true;
    public bool HideETAs { get; set; } = false;
    public int DefaultRadius { get; set; } = 1500; // default radius is 1500 meters
    public int RefreshRate { get; set; } = 60; // how often to refresh ETAs and other things, measured in seconds


    public ChipmunkSettings()
    {
    }


    /// <summary>
    /// Reads flags by position: 0 ParentMessagesEnabled, 1 ShowStudentScans, 2 ShowStudentSeat, 3
    /// UseBPProContacts, 4 AllowAddStudent, 5 ShowBusLocation. A short list keeps the defaults for
    /// the rest, and extra entries are ignored. HideETAs, DefaultRadius and RefreshRate can't be
    /// set this way, and a null list throws.
    /// </summary>
    public ChipmunkSettings(List<bool> settings)
    {
      if (settings.Count > 0)
        ParentMessagesEnabled = settings[0];
      if (settings.Count > 1)
        ShowStudentScans = settings[1];
      if (settings.Count > 2)
        ShowStudentSeat = settings[2];
      if (settings.Count > 3)
        UseBPProContacts = settings[3];
      if (settings.Count > 4)
        AllowAddStudent = settings[4];
      if (settings.Count > 5)
        ShowBusLocation = settings[5];
    }

    /// <summary>
    /// Provides a reasonably accurate representation of the user experience 
    /// that a typical contractor has set up for their account
    /// </summary>
    public static ChipmunkSettings DemoSettings => new ChipmunkSettings()
    {
      ParentMessagesEnabled = true,
      ShowStudentScans = true,
      ShowStudentSeat = true,
      RefreshRate = 15
    };


    
  }

}
