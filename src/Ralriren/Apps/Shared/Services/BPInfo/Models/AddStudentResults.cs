using Ralriren.Apps.Shared.Localization;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The server's answer to adding a student, sent as a number. Older servers send only 1 for
/// success and 0 for failure.
/// </summary>
public enum AddStudentResults
{
    FailedToAddStudent = 0,
    Success = 1,
    StudentAlreadyAdded = 2,
    TooManyFailedAttempts = 3
}

public static class AddStudentResultsHelpers
{
    public static bool IsSuccess(AddStudentResults result)
    {
        return result == AddStudentResults.Success;
    }

    /// <summary>
    /// The text to show for a failed result; unknown results get the general failure text.
    /// </summary>
    public static string GetErrorMessage(AddStudentResults result)
    {
        switch (result)
        {
            case AddStudentResults.StudentAlreadyAdded:
                return Translations.StudentAlreadyAdded;
            case AddStudentResults.TooManyFailedAttempts:
                return Translations.YouHaveFailedToAdd;
            default:
                return Translations.FailedToAddStudent;
        }
    }
}
