/*
 * Plain contact record: a type and name, three phone numbers, two email addresses and free-text
 * notes.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class Contact
  {
    public string Type { get; set; }
    public string Name { get; set; }
    public string HomePhone { get; set; }
    public string WorkPhone { get; set; }
    public string CellPhone { get; set; }
    public string Email1 { get; set; }
    public string Email2 { get; set; }
    public string Notes { get; set; }
  }
}
