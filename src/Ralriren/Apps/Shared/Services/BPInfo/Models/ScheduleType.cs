namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A student's transportation schedule. The app names no value; the server sends them as numbers.
/// </summary>
public enum ScheduleType
{
}
