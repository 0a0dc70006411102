/*
 * Shows a splash window stamped with the version. When it loads, it sets the localization culture
 * and opens either the main window or the starter window, depending on whether a configuration is
 * loaded. It then closes itself once at least two seconds have passed.
 */
using System;
using System.Windows;
using WPFLocalizeExtension.Engine;
using ASSIST_Plus.ViewModels;
using ASSIST_Plus.Views;

namespace ASSIST_Plus
{
    /// <summary>
	/// Steuerlogik für "Splashscreen"
	/// </summary>
	public partial class Splashscreen
	{
		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		public Splashscreen()
		{
            this.InitializeComponent();

            this.Version.Content = $"VERSION: {Globals.Instance.Version}";
            this.companyLabel.Content = "© IXVEREN Biosciences AG 2017";
		}

        private static readonly TimeSpan _minShowTime = TimeSpan.FromSeconds(2.0d);
        private async void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The start time is taken before the half-second delay, so that delay counts toward
            // the minimum show time.
            var startTime = DateTime.Now;

            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.5d));

            // force the localization
            await System.Threading.Tasks.Task.Run(() => LocalizeDictionary.Instance.Culture = Globals.DEFAULT_CULTURE);

            if (Globals.Instance.CurrentAssistConfigLoaded)
            {
                var mainWindow = new MainWindow() { DataContext = new MainWindowViewModel() };
                mainWindow.Show();
            }
            else
            {
                var mainStarter = new MainStarterWindow() { DataContext = new MainStarterWindowViewModel() };
                mainStarter.Show();
            }

            var showTime = DateTime.Now - startTime;

            // If everything up to here took 1.2 seconds, the splash stays 0.8 seconds longer; past
            // two seconds it closes at once.
            if (showTime < _minShowTime)
            {
                await System.Threading.Tasks.Task.Delay(_minShowTime - showTime);
            }


            this.Close();
        }
    }
}
