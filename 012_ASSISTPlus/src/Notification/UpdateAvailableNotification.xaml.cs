/*
 * Shows a notification entry whose text, when clicked, opens the about view inside a 950 by 600
 * window with a localized header. It then asks the hosting status bar item to close the
 * notification.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Views.BackstageContent;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ASSIST_Plus.Notification {
    /// <summary>
    /// Interaction logic for UpdateAvailableNotification.xaml
    /// </summary>
    public partial class UpdateAvailableNotification : UserControl, INotificationItem {
        public UpdateAvailableNotification() {
            this.InitializeComponent();
        }

        public StatusbarItemControl Parent { get; set; }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e) {
            AboutView about = new AboutView();
            // The about view becomes the window's content, and the header comes from the
            // localization lookup under the key Update_WindowPopUp.
            var updateWindow = new RadWindow() {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 950,
                Height = 600,
                Header = Library.Library.GetLocalizedString.Invoke("Update_WindowPopUp"),
                Content = about
            };
            updateWindow.ShowDialogExtended();

            // Closing goes through Parent, which the host must have set before the click.
            this.Parent.InvokeDoClose();
        }
    }
}
