/*
 * Code-behind for the tube holder configuration dialog: when the window closes, it ends edit mode
 * on its view model, and Escape closes the window while CanClose is true.
 */
using System.Windows;
using System.Windows.Input;
using ASSIST_Plus.ViewModels.Dialogs;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for TubeholderConfigurationWindow.xaml
    /// </summary>
    public partial class TubeholderConfigurationWindow : RadWindow
    {
        #region  Constructor

        public TubeholderConfigurationWindow()
        {
            // Init
            InitializeComponent();

            // Subscribing in the constructor ties EndEditMode to each close of this window.
            Closed += this.TubeholderConfigurationWindow_Closed;
        }
        #endregion

        #region Eventhandler

        private void TubeholderConfigurationWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            // Without a matching view model as DataContext, the close passes with no further
            // action.
            if (this.DataContext is TubeholderConfigurationWindowViewModel viewModel)
            {
                viewModel.EndEditMode();
            }
        }

        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && this.CanClose)
            {
                this.Close();
            }
        }

        #endregion
    }
}
