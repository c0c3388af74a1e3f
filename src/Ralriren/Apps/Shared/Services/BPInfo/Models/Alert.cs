/*
 * Plain record for a posted alert: its ID, title, message, posting time and alert type.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class Alert
  {
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public DateTime Posted { get; set; }
    public AlertType Type { get; set; }

    public Alert() { }
  }
}
