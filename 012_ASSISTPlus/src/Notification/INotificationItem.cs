using ASSIST_Plus.Controls;

namespace ASSIST_Plus.Notification
{
    /// <summary>
    /// An item that a StatusbarItemControl can host.
    /// </summary>
    public interface INotificationItem
    {
        /// <summary>
        /// Gets or sets the parent StatusbarItemControl
        /// </summary>
        StatusbarItemControl Parent { get; set; }
    }
}
