/*
 * Code-behind for an about panel whose mouse-down handlers pass targets to Process.Start; two open
 * fixed web addresses and one opens this application's logs folder.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.IO;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void IxverenLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.manufacturer.example");
        }

        private void ObdaTraLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.developer.example/");
        }

        private void TBlocLogs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The folder path is the local application data folder, then the running process's
            // name, then Logs, so a process named X opens ...\X\Logs under local application data.
            System.Diagnostics.Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.Diagnostics.Process.GetCurrentProcess().ProcessName, "Logs"));
        }
    }
}
