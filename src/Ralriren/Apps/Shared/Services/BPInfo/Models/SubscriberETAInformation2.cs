namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The subscriber's radius ETAs and alerts.
/// </summary>
public class SubscriberETAInformation2
{
    public List<StudentETA2> studentETAs { get; set; } = new();
    public List<Alert> alerts { get; set; } = new();
}
