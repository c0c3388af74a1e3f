using Ralriren.Apps.Shared.Localization;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A student's name, school, district and grade as the student information page shows them.
/// </summary>
public class StudentInfo
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string School { get; set; }
    public string District { get; set; }
    public string Grade { get; set; }

    public string StudentName => FirstName + " " + LastName;

    /// <summary>
    /// A bare grade number gets the word "Grade" in front ("10" becomes "Grade 10"); any other grade
    /// text is shown as it is.
    /// </summary>
    public string DisplayGrade => int.TryParse(Grade, out _) ? Translations.Grade + " " + Grade : Grade ?? "";
}
