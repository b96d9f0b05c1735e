/*
 * Holds two long timestamps, one for status updates and one for assignee updates.
 */
namespace FieldSeeker.Models
{
    public class NotificationTimestamp
    {
        public long statusUpdateTimestamp { get; set; }
        public long assigneeUpdateTimestamp { get; set; }
    }
}
