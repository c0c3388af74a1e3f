using System.Windows.Input;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;

namespace Chipmunk.Models;

/// <summary>
/// Row model for one of the subscriber's students in the student list; tapping it opens the
/// student's information.
/// </summary>
public class Student
{
    public Guid SubscriberChildGuid { get; set; }

    public Guid StudentGuid { get; set; }

    public string StudentName { get; set; }

    public string DisplayGrade { get; set; }

    /// <summary>
    /// Whether the list offers to remove this student.
    /// </summary>
    public bool Removable { get; set; }

    public Color NameColor => Colors.Black;

    public Color DetailColor => Colors.Gray;

    public ICommand ShowStudent => new Command<Student>(ShowStudentCommand);

    public Student(SubscriberChild child, bool removable)
    {
        SubscriberChildGuid = child.SubscriberChildGuid;
        StudentGuid = child.StudentGuid;
        StudentName = child.FirstName + " " + child.LastName;
        DisplayGrade = Translations.Grade + " " + child.Grade;
        Removable = removable;
    }

    private async void ShowStudentCommand(Student student)
    {
        await UIUtil.LaunchPage(new StudentInfoPage(student.StudentGuid), false);
    }

    public override string ToString()
    {
        return StudentName;
    }
}
