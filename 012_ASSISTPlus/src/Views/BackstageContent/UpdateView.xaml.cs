/*
 * Forwards two mouse actions on the update panel to its UpdateViewModel: one sets the cancel flag
 * on the view model's cancel token, and the other runs its check-for-update command.
 */
using ASSIST_Plus.Updater;
using ASSIST_Plus.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        public UpdateView()
        {
            InitializeComponent();
        }

        private void CancelUpdate_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // With any other DataContext, or no current token, the click does nothing.
            CancelUpdateToken cancelToken = (this.DataContext as ASSIST_Plus.ViewModels.BackstageContent.UpdateViewModel)?.CancelToken;
            if (cancelToken != null)
            {
                cancelToken.Cancel = true;
            }
        }

        private void CheckForNewerVersion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is ASSIST_Plus.ViewModels.BackstageContent.UpdateViewModel viewModel)
            {
                // The command runs with a null parameter, and CanExecute is not checked first.
                viewModel.CommandCheckForUpdate.Execute(null);
            }
        }
    }
}
