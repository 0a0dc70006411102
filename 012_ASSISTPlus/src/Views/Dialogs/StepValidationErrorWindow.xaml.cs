/*
 * Code-behind for the step validation error dialog: it creates its own
 * StepValidationErrorViewModel and closes from its click, Escape-key and stylus handlers, while
 * holding back mouse-up events that came from a stylus.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for StepValidationErrorWindow.xaml
    /// </summary>
    public partial class StepValidationErrorWindow : RadWindow
    {
        public StepValidationErrorWindow()
        {
            // Attached before InitializeComponent, so the shared handler is in place before the
            // window can load.
            Loaded += ControlExtensions.Window_Loaded;

            this.BringToFront();
            InitializeComponent();
            this.DataContext = new StepValidationErrorViewModel();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && CanClose)
            {
                Close();
            }
        }

        private void RadButton_TouchUp(object sender, StylusEventArgs e)
        {
            Close();
        }

        private void RadButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A non-null StylusDevice marks a mouse event promoted from stylus or touch input;
            // marking it handled stops it from travelling further, which leaves such input to
            // RadButton_TouchUp.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
        }
    }
}
