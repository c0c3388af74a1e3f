/*
 * Checks a password against a set of rules (minimum length, upper case, lower case, digit, symbol)
 * and describes those rules as translated text. PasswordRequirements holds the rules and forwards
 * both jobs to the static PasswordRequirementsHelper. The helper does the character tests, returns
 * the message for the first rule broken, and builds the rule list joined by a chosen line
 * separator.
 */
using Ralriren.Apps.Shared.Localization;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class PasswordRequirements
  {
    public int MinimumLength;
    public bool RequireUpperCase;
    public bool RequireLowerCase;
    public bool RequireDigit;
    public bool RequireSymbol;
    
    /// <summary>
    /// With no rules set, any non-empty password passes.
    /// </summary>
    public PasswordRequirements()
    {
      MinimumLength = 0;
      RequireUpperCase = false;
      RequireLowerCase = false;
      RequireDigit = false;
      RequireSymbol = false;
    }

    public PasswordRequirements(int minLength, bool upper, bool lower, bool digit, bool symbol)
    {
      MinimumLength = minLength;
      RequireUpperCase = upper;
      RequireLowerCase = lower;
      RequireDigit = digit;
      RequireSymbol = symbol;
    }

    public string PasswordMeetsRequirements(string Password)
    {
      return PasswordRequirementsHelper.PasswordMeetsRequirements(Password, this);
    }

    /// <summary>
    /// Always includes the title line; newLine can be any separator string and is placed between
    /// lines but not after the last one.
    /// </summary>
    public string GenerateRequirementDescription(string newLine = "\n")
    {
      return PasswordRequirementsHelper.PasswordRequirmentsDescription(this, newLine, true);
    }
  }


  public static class PasswordRequirementsHelper
  {
    /// <summary>
    /// True when lower-casing changes the string, meaning at least one character has a lower-case
    /// form: "abc1" gives false, "aBc1" gives true. HasLower works the same way with upper-casing.
    /// </summary>
    public static bool HasUpper(string password) { return password.ToLower() != password; }

    public static bool HasLower(string password) { return password.ToUpper() != password; }
    
    public static bool HasDigit(string password)
    {
      foreach (var item in password)
      {
        if (Char.IsDigit(item))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Spaces count as well as punctuation, so "pass word" has a symbol.
    /// </summary>
    public static bool HasSymbol(string password)
    {
      foreach (var item in password)
      {
        // anything that is not a letter or digit counts as a symbol
        if (!Char.IsLetterOrDigit(item))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns a meaningful message for why the password does not satisfy requirements,
    /// or empty string if okay
    /// </summary>
    /// <param name="password"></param>
    /// <param name="requirements"></param>
    /// <returns></returns>
    public static string PasswordMeetsRequirements(string password, PasswordRequirements requirements)
    {

      // Every message is built before any check; the length message replaces the "[min]"
      // placeholder with the minimum length, or with empty text when requirements is null.
      string pemptyMessage = Translations.PasswordEmpty;
      string plengthMessage = Translations.PasswordsMustBeXCharacters.Replace("[min]", requirements?.MinimumLength.ToString() ?? "");
      string pupperMessage = Translations.PasswordsMustHaveUppercase;
      string plowerMessage = Translations.PasswordsMustHaveLowercase;
      string pdigitMessage = Translations.PasswordsMustHaveDigit;
      string psymbolMessage = Translations.PasswordsMustHaveSpecial;

      // An empty or null password fails even when there are no requirements; after that, null
      // requirements accept any password.
      if (String.IsNullOrEmpty(password))
        return pemptyMessage;
      else if (requirements == null)
        return "";

      // Rules are checked in this order and only the first failure is reported: with MinimumLength
      // 8 and upper case required, "abc" gets the length message, not the upper-case one.
      if (password.Length < requirements.MinimumLength)
        return plengthMessage;
      if (requirements.RequireUpperCase && !HasUpper(password))
        return pupperMessage;
      if (requirements.RequireLowerCase && !HasLower(password))
        return plowerMessage;
      if (requirements.RequireDigit && !HasDigit(password))
        return pdigitMessage;
      if (requirements.RequireSymbol && !HasSymbol(password))
        return psymbolMessage;

      // Empty text means the password met every rule.
      return "";
    }


    /// <summary>
    /// Builds one " - " line per active rule, puts the title line first when asked and at least one
    /// rule is active, then trims the trailing separator. Null requirements or no active rules give
    /// empty text with no title.
    /// </summary>
    public static string PasswordRequirmentsDescription(PasswordRequirements requirements, string newLine = "\n", bool bIncludeTitle = true)
    {
      if (requirements == null)
        return "";

      string plength = " - " + Translations.BeMinLetters;
      string pupper = " - " + Translations.HaveUpper;
      string plower = " - " + Translations.HaveLower;
      string pdigit = " - " + Translations.HaveDigit;
      string psymbol = " - " + Translations.HaveSymbol;

      string description = "";
      if (requirements.MinimumLength > 0)
        description += String.Format(plength, requirements.MinimumLength) + newLine;
      if (requirements.RequireUpperCase)
        description += pupper + newLine;
      if (requirements.RequireLowerCase)
        description += plower + newLine;
      if (requirements.RequireDigit)
        description += pdigit + newLine;
      if (requirements.RequireSymbol)
        description += psymbol + newLine;

      if (description != "" & bIncludeTitle)
        description = Translations.PasswordsMust + newLine + description;

      // Example: only RequireDigit with "\n" builds the title, "\n", then the digit line and "\n";
      // this last "\n" is removed before returning.
      if (description.EndsWith(newLine))
        return description.Remove(description.Length - newLine.Length);
      else
        return description;
    }
  }
}
