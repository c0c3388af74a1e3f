namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A scan of the student's card on a bus: when and where.
/// </summary>
public class StudentScan
{
    public DateTime? EventTime { get; set; }
    public string Address { get; set; }

    /// <summary>
    /// The scan's day and time, e.g. "Mon Sep 8, 8:24 AM"; "" when the time is not known.
    /// </summary>
    public string TimeText => EventTime?.ToString("ddd MMM d, h:mm tt") ?? "";
}
