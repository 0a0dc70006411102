using ASSIST_Plus.Controls;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ASSIST_Plus.Views {
    /// <summary>
    /// Interaction logic for MainStarterWindow.xaml
    /// </summary>
    public partial class MainStarterWindow : RadWindow {
        public MainStarterWindow() {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// The RadWindow sits in a host WPF Window. Taskbar, placement and focus are applied to
        /// that host.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e) {
            if(sender is RadWindow window) {
                var parent = window.ParentOfType<Window>();
                if(parent != null) {
                    parent.ShowInTaskbar = true;
                    // Dialogs are owned by the application's main window: from now on this host.
                    Application.Current.MainWindow = parent;

                    //Check if the window is inside the dimensions of the monitor
                    if(this.Left < 0)
                        this.Left = 0;
                    // Only the left and top edges are clamped to zero. A window spilling off the
                    // right or bottom edge is left alone unless it is too large overall.
                    if(this.Top < 0)
                        this.Top = 0;
                    var offScreenBounderies = parent.GetScreen().WorkingArea;
                    // Oversized windows are maximized rather than shrunk. The working area
                    // excludes the taskbar. On the primary screen the full screen size is also
                    // checked.
                    if(Width > offScreenBounderies.Width || Height > offScreenBounderies.Height ||
                        (parent.GetScreen().Primary && (Width > SystemParameters.PrimaryScreenWidth || Height > SystemParameters.PrimaryScreenHeight)))
                        //Resize window if it won't fit
                        this.WindowState = WindowState.Maximized;
                    // Brings the host to the foreground with keyboard focus.
                    parent.Activate();
                    parent.Focus();
                }
            }

            (this.DataContext as MainStarterWindowViewModel).Window = this;
        }

        /// <summary>
        /// On touch, runs the item's command when it can execute. Otherwise it selects the item as
        /// the current backstage tab. Items outside a RadRibbonBackstage are ignored.
        /// </summary>
        private void RadRibbonBackstageItem_TouchUp(object sender, StylusEventArgs e) {
            if(sender is RadRibbonBackstageItem item) {
                var parent = item.FindParent<RadRibbonBackstage>();
                if(parent != null) {
                    if(item.Command != null && item.Command.CanExecute(item.CommandParameter)) {
                        item.Command.Execute(item.CommandParameter);
                    }
                    else {
                        parent.SelectedItem = item; //This tells the RadRibbonBackstage that we are on a different tab
                    }
                }
            }

        }

        /// <summary>
        /// Pairs with the touch handler, so a touch promoted to mouse events is not acted on twice.
        /// </summary>
        private void RadRibbonBackstageItem_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            //If the stylus is not null, the user actually touched and this is also sent as a 
            //mouse message
            if(e.StylusDevice != null) { e.Handled = true; }
        }
        #endregion
    }
}
