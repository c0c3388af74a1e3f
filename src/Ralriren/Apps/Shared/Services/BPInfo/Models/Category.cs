namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The topic of a feedback submission.
/// </summary>
public enum Category
{
    PushNotifs,
    ETAs,
    LoggingIn,
    ManagingAccount,
    PasswordReset,
    Crashing,
    MyStudents,
    AppFunctionality,
    Rating,
    Other
}
