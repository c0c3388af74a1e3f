/*
 * Plain record for one feedback form: its category, client, app version, email, platform, app,
 * free-text data and whether the sender may be contacted.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class FeedbackFormSubmission
  {
    public Category Category { get; set; }
    public string Client { get; set; }
    public string AppVersion { get; set; }
    public string Email { get; set; }
    public string Platform { get; set; }
    public bool ContactAllowed { get; set; }
    public string App { get; set; }
    public string Data { get; set; }
  }
}
