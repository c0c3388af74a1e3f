using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  /// <summary>
  /// A message sent to a subscriber. It counts as acknowledged only once AcknowledgeTime is set.
  /// </summary>
  public class ChipmunkMessage
  {
    public Guid ChipmunkMessageGuid { get; set; }
    public Guid SubscriberGuid { get; set; }
    public string SubscriberEmail { get; set; }
    public Guid? StudentGuid { get; set; }              //optional used to quick look up the specific student
    public string StudentID { get; set; }               //optional used as stable id for mapping to things like database id's, or for display
    public Guid? OperatorGuid { get; set; }
    public DateTime SentTime { get; set; }
    public DateTime? AcknowledgeTime { get; set; }
    public string Message { get; set; }
    public string AdditionalContent { get; set; }

    /// <summary>
    /// Display format, for example "March 05 3:07 PM", using the current culture's month and AM/PM
    /// names.
    /// </summary>
    public string MessageSent { get { return SentTime.ToString("MMMM dd h:mm tt"); } }
    /// <summary>
    /// Empty string when the message is not acknowledged, so the UI can bind it without a null
    /// check.
    /// </summary>
    public string MessageAcknowledged { get { return AcknowledgeTime.HasValue ? AcknowledgeTime.Value.ToString("MMMM dd h:mm tt") : ""; } }
    public bool MessageIsAcknowledged { get { return AcknowledgeTime.HasValue; } }
  }
}
