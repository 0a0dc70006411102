/*
 * Shows a notification entry whose text, when clicked, opens the missing-driver window centred on
 * screen. It then asks the hosting status bar item to close the notification.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Views.Dialogs;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ASSIST_Plus.Notification {
    /// <summary>
    /// Interaction logic for MissingDriverNotification.xaml
    /// </summary>
    public partial class MissingDriverNotification : UserControl, INotificationItem {
        public MissingDriverNotification() {
            this.InitializeComponent();
        }

        public StatusbarItemControl Parent { get; set; }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e) {
            new MissingDriverWindow {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.ShowDialogExtended();

            // Parent is dereferenced without a check, so the host must assign it before the text
            // can be clicked.
            this.Parent.InvokeDoClose();
        }
    }
}
