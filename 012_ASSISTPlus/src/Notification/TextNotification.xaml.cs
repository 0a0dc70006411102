/*
 * A plain notification entry that displays a fixed string supplied at construction.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Library;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Notification {
    /// <summary>
    /// Interaction logic for TextNotification.xaml
    /// </summary>
    public partial class TextNotification : UserControl, INotificationItem {
        public TextNotification(string content) {
            // Text is assigned before InitializeComponent so the XAML finds it already set,
            // because the get-only property never raises a change notice.
            this.Text = content;
            this.InitializeComponent();
        }

        public string Text { get; }
        public StatusbarItemControl Parent { get; set; }
    }
}
