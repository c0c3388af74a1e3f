/*
 * Describes a feedback category with its display name, whether it needs login, and whether a
 * student and a time are not asked for, optional or required, and builds the list of categories
 * offered to a user. Which categories appear depends on login state and student count; entries are
 * added in a fixed order and keep that order in the returned collection.
 */
using System.Collections.ObjectModel;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class FeedbackCategory
  {
    public enum Requirement { None, Optional, Required };

    public Category Category { get; set; }
    public string Name { get; set; }
    public bool RequireLogin { get; set; }
    public Requirement RequireStudent { get; set; }
    public Requirement RequireTime { get; set; }

    public FeedbackCategory(Category type, string name, bool requireLogin = false, Requirement requireStudent = Requirement.None, Requirement requireTime = Requirement.None)
    {
      this.Category = type;
      Name = name;
      RequireLogin = requireLogin;
      RequireStudent = requireStudent;
      RequireTime = requireTime;
    }

    /// <summary>
    /// Logged out gives the eight general categories; logged in with StudentCount 0 adds
    /// PushNotifications first, for nine; logged in with StudentCount 2 also adds ETAs second, for
    /// ten. A negative count acts like zero.
    /// </summary>
    public static ObservableCollection<FeedbackCategory> GetFeedbackCategories(bool LoggedIn, int StudentCount)
    {
      var Results = new ObservableCollection<FeedbackCategory>();

      // Both account-specific categories need login; ETAs also requires a student and a time,
      // while PushNotifications leaves both optional.
      if (LoggedIn)
        Results.Add(new FeedbackCategory(Category.PushNotifs, Localization.Translations.PushNotifications, true, Requirement.Optional, Requirement.Optional));
      if (LoggedIn && StudentCount > 0)
        Results.Add(new FeedbackCategory(Category.ETAs, Localization.Translations.ETAs, true, Requirement.Required, Requirement.Required));

      // These keep the constructor defaults of no login and no student or time, except MyStudents,
      // which asks for a student optionally.
      Results.Add(new FeedbackCategory(Category.LoggingIn, Localization.Translations.LoggingIn));
      Results.Add(new FeedbackCategory(Category.ManagingAccount, Localization.Translations.CreateManageAccount));
      Results.Add(new FeedbackCategory(Category.PasswordReset, Localization.Translations.PasswordReset));
      Results.Add(new FeedbackCategory(Category.Crashing, Localization.Translations.CrashingFreezing));
      Results.Add(new FeedbackCategory(Category.MyStudents, Localization.Translations.MyStudents, requireStudent: Requirement.Optional));
      Results.Add(new FeedbackCategory(Category.AppFunctionality, Localization.Translations.AppFunctionality));
      Results.Add(new FeedbackCategory(Category.Rating, Localization.Translations.Rating));
      Results.Add(new FeedbackCategory(Category.Other, Localization.Translations.Other));

      return Results;
    }
  }
}
