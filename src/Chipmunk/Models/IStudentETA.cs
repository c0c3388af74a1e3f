using System.Windows.Input;
using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Chipmunk.Models;

/// <summary>
/// What the ETA list, the map and App's sorting read from a student's ETA, whichever ETA method
/// (StudentETA or StudentETA2) produced it.
/// </summary>
public interface IStudentETA
{
    Guid StudentGuid { get; }

    string StudentName { get; }

    ETAUnavailableReason ETAUnavailableReason { get; }

    bool HasETA { get; }

    /// <summary>
    /// Seconds from now until the expected arrival.
    /// </summary>
    double ETATime { get; }

    ListView listView { get; set; }

    bool Expanded { get; set; }

    ICommand ShowStudentETA { get; }

    string ETAMessageText { get; }

    Color ETAMessageColour { get; }

    OnPlatform<ImageSource> ExpandIcon { get; }

    bool HasSchoolStopInfo { get; }

    string SchoolStopDescription { get; }

    string SchoolStopServicedText { get; }

    string StopAssignmentInfo { get; }

    bool HasStopAssignmentInfo { get; }

    double StopLatitude { get; }

    double StopLongitude { get; }

    double BusLatitude { get; }

    double BusLongitude { get; }

    double SchoolLatitude { get; }

    double SchoolLongitude { get; }

    bool BusPathAvailable { get; }

    List<BusPathPoint> BusPath { get; }
}
