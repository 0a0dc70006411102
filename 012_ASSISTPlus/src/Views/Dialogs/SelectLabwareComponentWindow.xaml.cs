using System.Windows.Input;
using ASSIST_Plus.ViewModels.Dialogs;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectLabwareComponentWindow.xaml
    /// </summary>
    public partial class SelectLabwareComponentWindow : RadWindow
    {
        #region Constructor

        public SelectLabwareComponentWindow()
        {
            // Init
            InitializeComponent();
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Escape cancels the selection like the cancel button; the caller closes the window.
        /// </summary>
        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && DataContext is SelectLabwareComponentViewModel viewModel)
            {
                viewModel.CloseBackstages();
            }
        }

        #endregion
    }
}
