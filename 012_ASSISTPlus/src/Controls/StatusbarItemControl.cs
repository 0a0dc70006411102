using ASSIST_Plus.Notification;
using System;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// One entry of the status bar. It shows a notification item and tells its owner through
    /// DoClose when the entry is to be removed, be it by the item itself or by a timer.
    /// </summary>
    public class StatusbarItemControl : UserControl
    {
        /// <summary>
        /// Raised by <see cref="InvokeDoClose"/>; the owner removes the entry.
        /// </summary>
        public event EventHandler DoClose;

        public StatusbarItemControl(INotificationItem notificationItem)
        {
            NotificationItem = notificationItem;
            // The item closes itself through its parent, e.g. after a click on its link.
            notificationItem.Parent = this;
            Content = notificationItem;
        }

        public INotificationItem NotificationItem { get; }

        public void InvokeDoClose()
        {
            DoClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
