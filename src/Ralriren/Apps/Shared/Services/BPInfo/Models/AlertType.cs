namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// What an alert is about: everyone, a school or a bus.
/// </summary>
public enum AlertType
{
    General,
    School,
    Bus
}
