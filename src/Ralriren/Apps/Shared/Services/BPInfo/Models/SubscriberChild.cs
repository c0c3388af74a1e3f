namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A student added to the subscriber's account; SubscriberChildGuid identifies the link between
/// the two.
/// </summary>
public class SubscriberChild
{
    public Guid SubscriberChildGuid { get; set; }
    public Guid SubscriberGuid { get; set; }
    public Guid StudentGuid { get; set; }
    public string StudentID { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Grade { get; set; }
    public string School { get; set; }
    public string District { get; set; }
    public DateTime BirthDate { get; set; }
}
