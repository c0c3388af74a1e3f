namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The subscriber's route ETAs and alerts.
/// </summary>
public class SubscriberETAInformation
{
    public List<StudentETA> studentETAs { get; set; } = new();
    public List<Alert> alerts { get; set; } = new();
}
