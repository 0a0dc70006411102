using ASSIST_Plus.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;

namespace ASSIST_Plus.Views {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RadWindow {
        /// <summary>
        /// Set once the user agreed to close (after the save question); the next close goes through.
        /// </summary>
        private bool _closeConfirmed;

        public MainWindow() {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// The host window becomes the application's main window, so dialogs are owned by it.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e) {
            var parent = Window.GetWindow(this);
            if(parent != null) {
                parent.ShowInTaskbar = true;
                Application.Current.MainWindow = parent;
            }

            (this.DataContext as MainWindowViewModel).Window = this;
        }

        /// <summary>
        /// Closing the configuration returns to the starter window. Closing the window asks to save
        /// unsaved changes first; the question is asynchronous, so the close is cancelled and done
        /// again when the user did not cancel.
        /// </summary>
        private async void RadWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e) {
            var viewModel = this.DataContext as MainWindowViewModel;
            if(viewModel != null && viewModel.StartupWindowOnClose) {
                viewModel.StartupWindowOnClose = false;
                new MainStarterWindow() { DataContext = new MainStarterWindowViewModel() }.Show();
                return;
            }

            if(_closeConfirmed)
                return;

            var askSave = Globals.Instance.AskSaveCancel();
            if(askSave.IsCompleted) {
                e.Cancel = askSave.Result;
                return;
            }

            e.Cancel = true;
            if(!await askSave) {
                _closeConfirmed = true;
                this.Close();
            }
        }
        #endregion
    }
}
