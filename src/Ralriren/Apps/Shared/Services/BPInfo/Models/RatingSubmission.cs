/*
 * Plain record for one app rating: the rating number with client, app version, email, platform,
 * app and free-text data.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class RatingSubmission
  {
    public int Rating { get; set; }
    public string Client { get; set; }
    public string AppVersion { get; set; }
    public string Email { get; set; }
    public string Platform { get; set; }
    public string App { get; set; }
    public string Data { get; set; }
  }
}
