/*
 * Code-behind for the missing-driver dialog; apart from building its XAML content, it only lets
 * the Escape key close the window.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for MissingDriverWindow.xaml
    /// </summary>
    public partial class MissingDriverWindow : RadWindow
    {
        #region Constructor

        public MissingDriverWindow()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            // CanClose is checked so that Escape cannot close a window that is set to be
            // non-closable.
            if (e.Key == Key.Escape && CanClose)
            {
                Close();
            }
        }

        #endregion
    }
}
