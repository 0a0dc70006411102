/*
 * Event data describing an error by localization key, with flags for how it is shown.
 */
using System;

namespace ASSIST_Plus.Utility.EventArgs
{
    public class ErrorKeyEventArgs : System.EventArgs
    {
        public string ErrorTextLocKey { get; private set; }
        public bool ShowNotification { get; private set; }
        public TimeSpan? NotificationDuration { get; private set; }
        public bool ShowAlertWindow { get; private set; }
        public bool ShowCustomErrorMessage { get; set; }

        /// <summary>
        /// If only the key and the custom-message flag are given, the alert window is shown, no
        /// notification is shown, and the duration is null. ShowCustomErrorMessage is the only
        /// property that can still be changed after construction.
        /// </summary>
        public ErrorKeyEventArgs(string errorKey,bool showCustomErrorMessage, bool showAlertWindow = true,bool showNotification = false,TimeSpan? notificactionDuration = null)
        {
            ErrorTextLocKey = errorKey;
            ShowAlertWindow = showAlertWindow;
            ShowCustomErrorMessage = showCustomErrorMessage;
            ShowNotification = showNotification;
            NotificationDuration = notificactionDuration;
        }
        

    }
}
