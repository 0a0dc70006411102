/*
 * Code-behind for the deck configuration dialog: after the window closes, its view model is taken
 * out of edit mode, and Escape closes the window if closing is allowed.
 */
using System.Windows;
using System.Windows.Input;
using ASSIST_Plus.ViewModels.Dialogs;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DeckConfigurationWindow.xaml
    /// </summary>
    public partial class DeckConfigurationWindow : RadWindow
    {
        #region  Constructor

        public DeckConfigurationWindow()
        {
            // Init
            InitializeComponent();

            // Subscribed once per instance, so closing by any route leads to EndEditMode.
            Closed += this.DeckConfigurationWindow_Closed;
        }
        #endregion

        #region Eventhandler

        private void DeckConfigurationWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            // Does nothing when the DataContext is null or of another type.
            if (this.DataContext is DeckConfigurationWindowViewModel viewModel)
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
