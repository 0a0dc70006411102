using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ASSIST_Plus.ViewModels.MainContent;

namespace ASSIST_Plus.Views.MainContent
{
    /// <summary>
    /// Interaction logic for Download.xaml
    /// </summary>
    public partial class Download : UserControl
    {
        #region Constructor

        public Download()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// The ports are opened only while the view is shown. Waking them searches the ports and
        /// waits for the devices' answers, so it runs on a pool thread.
        /// </summary>
        private async void Download_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Run(() => Globals.Instance.CommunicationManager.WakeupConnections());
        }

        /// <summary>
        /// Leaving the view closes the ports again; a running command is finished first.
        /// </summary>
        private void Download_Unloaded(object sender, RoutedEventArgs e)
        {
            Globals.Instance.CommunicationManager.PutConnectionsToSleep();
        }

        private void ScanPorts_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as DownloadViewModel)?.RefreshPorts();
        }

        #endregion
    }
}
