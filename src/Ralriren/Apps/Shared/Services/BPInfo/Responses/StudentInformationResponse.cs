using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Ralriren.Apps.Shared.Services.BPInfo.Responses;

/// <summary>
/// Everything the student information page shows about one student.
/// </summary>
public class StudentInformationResponse
{
    public StudentInfo studentInfo { get; set; } = new();
    public List<StudentStop> studentPickupStops { get; set; } = new();
    public List<StudentStop> studentDropoffStops { get; set; } = new();
    public List<StudentAddress> studentAddresses { get; set; } = new();
    public List<StudentScan> studentScans { get; set; } = new();
}
