/*
 * Dialog window that shows validation errors through its own view model and closes either from its
 * close button or from Escape.
 */
using System.Windows;
using System.Windows.Input;
using ASSIST_Plus.ViewModels.Dialogs;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ValidationErrorWindow.xaml
    /// </summary>
    public partial class ValidationErrorWindow : RadWindow
    {
        #region Constructor

        public ValidationErrorWindow()
        {
            // Init
            InitializeComponent();

            // LabwareComponentConfigContainer passes the failed rules into this view model.
            DataContext = new ValidationErrorViewModel();
        }

        #endregion

        #region Eventhandler

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape is ignored while CanClose is false, so a window marked as not closable stays
            // open; the close button calls Close without checking CanClose.
            if (e.Key == Key.Escape && CanClose)
            {
                Close();
            }
        }

        #endregion
    }
}
