/*
 * Carries the options for adding a student, such as the school list, the street number and student
 * ID masks and a default birth date, together with the student ID text the user enters.
 */
using System.Collections.Generic;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class AddStudentSettings
  {
    public int StudentAuthenticationType { get; set; }
    public List<SchoolDisplay> Schools { get; set; }
    public string StreetNumMask { get; set; }
    public string StudentIDMask { get; set; }
    public bool KeepStudentIDMaskCharacters { get; set; }
    public DateTime DefaultBirthDate { get; set; }

    // input fields from user
    public string StudentIDString { get; set; }

    /// <summary>
    /// Starts the list and every string empty rather than null, so they can be read before anything
    /// is filled in; DefaultBirthDate stays at DateTime's default.
    /// </summary>
    public AddStudentSettings() {
      Schools = new List<SchoolDisplay>();
      StreetNumMask = "";
      StudentIDMask = "";
      StudentIDString = "";
    }
  }
}
