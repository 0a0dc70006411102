/*
 * Code-behind for the binary-data dialog: it builds its XAML content, then sets a new
 * ShowBinaryDataViewModel as its DataContext.
 */
using System.Windows;
using Telerik.Windows.Controls;
using ASSIST_Plus.ViewModels.Dialogs;

namespace ASSIST_Plus.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ShowBinaryDataWindow.xaml
    /// </summary>
    public partial class ShowBinaryDataWindow : RadWindow
    {
        public ShowBinaryDataWindow()
        {
            InitializeComponent();
            this.DataContext = new ShowBinaryDataViewModel();
        }
    }
}
