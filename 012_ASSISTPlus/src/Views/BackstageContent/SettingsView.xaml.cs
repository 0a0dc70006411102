/*
 * Code-behind for the settings view: it keeps the most recently built instance in a static field
 * so static callers can ask its settings view model to refresh COM ports. It also asks for
 * confirmation before restarting the application.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Themes;
using ASSIST_Plus.ViewModels.BackstageContent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaktionslogik für SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Each new view overwrites this, so only the latest one is refreshed.
        /// </summary>
        static SettingsView _instance;

        public SettingsView()
        {
            InitializeComponent();
            _instance = this;
        }

        /// <summary>
        /// Does nothing until a view exists whose DataContext is a SettingsViewModel.
        /// </summary>
        internal static async void UpdateCOMPorts()
        {
            if (_instance != null)
                if (_instance.DataContext is SettingsViewModel settings)
                    await settings.UpdateComPorts();
        }

        private void Run_MouseDown(object sender, MouseButtonEventArgs e)
        {
            new RadConfirmExtended("RadAlert_Alert", "Settings_Restart_AskUser", DialogButtons.Ok | DialogButtons.Cancle, true).ShowDialogExtended("Settings_Restart_AskUser", (sender_Alert, args) =>
            {
                // DialogResult is a nullable bool, so only an explicit true restarts.
                if (args.DialogResult == true)
                {
                    System.Windows.Application.Current.Shutdown();
                    // Starts a new instance of the application's executable.
                    System.Windows.Forms.Application.Restart();
                }
            });
        }

    }
}
