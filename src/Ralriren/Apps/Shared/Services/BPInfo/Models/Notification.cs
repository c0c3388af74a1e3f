/*
 * Carries a posted notice with its active window, optional cancel and delete times, and a type. It
 * also has helpers to match two copies and to build a demo sample.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Notification
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime Posted { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public DateTime? Cancelled { get; set; }
        public DateTime? Deleted { get; set; }
        public NotificationType Type { get; set; }

        /// <summary>
        /// Two notifications count as the same notice when Id and Type both match. Title, message
        /// and times are ignored.
        /// </summary>
        public bool IsEqualTo(Notification other)
        {
            return Id == other.Id && Type == other.Type;
        }

        /// <summary>
        /// Returns true only when other is the same notice and at least one of the five timestamps
        /// differs. A text-only change gives false, and so does a different notice.
        /// </summary>
        public bool IsOlderThan(Notification other)
        {
            if (!IsEqualTo(other))
                return false;
            return Posted != other.Posted ||
                   Start != other.Start ||
                   End != other.End ||
                   Cancelled != other.Cancelled ||
                   Deleted != other.Deleted;
        }

        /// <summary>
        /// Builds a sample that is active now: posted an hour ago, starting now and ending an hour
        /// from now, with a fresh Guid.
        /// </summary>
        public static Notification MakeDemoNotification(string title, string message, NotificationType type)
        {
            return new Notification
            {
                Start = DateTime.Now,
                End = DateTime.Now + new TimeSpan(1, 0, 0),
                Posted = DateTime.Now - new TimeSpan(1, 0, 0),
                Cancelled = null,
                Deleted = null,
                Id = Guid.NewGuid(),
                Title = title,
                Message = message,
                Type = type
            };
        }
    }
}
