using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Notification;
using ASSIST_Plus.Updater;

namespace ASSIST_Plus.ViewModels.BackstageContent
{
    /// <summary>
    /// View model of the update page: compares the program's version with the newest release at
    /// the update location.
    /// </summary>
    public class UpdateViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// List of the releases at the update location, one line each: "hash file size", the file
        /// named like "ASSISTPlus-1.2.0-full.nupkg".
        /// </summary>
        private const string RELEASES_FILE = "RELEASES";

        private static readonly Regex ReleaseVersion = new Regex(@"-(\d+(\.\d+){1,3})-(full|delta)\.nupkg", RegexOptions.IgnoreCase);

        private string _latestVersion;

        #endregion

        #region Constructor

        public UpdateViewModel()
        {
            CommandCheckForUpdate = new RelayCommand(CheckForUpdate);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Token of the running check; the update page sets Cancel to stop it.
        /// </summary>
        public CancelUpdateToken CancelToken { get; private set; }

        public ICommand CommandCheckForUpdate { get; }

        public string CurrentVersion => Globals.Instance.Version;

        /// <summary>
        /// Newest version at the update location, null until a check found one.
        /// </summary>
        public string LatestVersion
        {
            get { return _latestVersion; }
            private set
            {
                if (string.Equals(_latestVersion, value, StringComparison.Ordinal)) return;
                _latestVersion = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the release list (the test location while test mode is active) and takes its
        /// highest version; a newer one than this program is reported in the status bar.
        /// </summary>
        private async void CheckForUpdate(object obj)
        {
            var token = CancelToken = new CancelUpdateToken();
            var location = Globals.Instance.UserConfig?.TestModeActive == true
                ? Globals.Instance.SystemConfig?.UpdateLocationTest
                : Globals.Instance.SystemConfig?.UpdateLocation;
            if (string.IsNullOrWhiteSpace(location))
                return;

            Logger.Write(LogLevel.Info, LogMessage.UPDATE_CheckForUpdate);
            var url = location.TrimEnd('/', '\\') + "/" + RELEASES_FILE;
            try
            {
                byte[] releases;
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (s, e) =>
                    {
                        if (token.Cancel)
                            client.CancelAsync();
                    };
                    releases = await client.DownloadDataTaskAsync(new Uri(url));
                }
                if (token.Cancel)
                    return;

                var latest = Encoding.UTF8.GetString(releases)
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => ReleaseVersion.Match(line))
                    .Where(m => m.Success)
                    .Select(m => Version.Parse(m.Groups[1].Value))
                    .OrderBy(v => v)
                    .LastOrDefault();
                Logger.Write(LogLevel.Info, LogMessage.UPDATE_CheckForUpdateCompleted);
                if (latest == null)
                    return;

                LatestVersion = latest.ToString();
                if (latest > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    Logger.Write(LogLevel.Info, LogMessage.UPDATE_UpdateAvailable);
                    Globals.Instance.Notify(new UpdateAvailableNotification(), TimeSpan.FromSeconds(10));
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogMessage.FTP_CONNECTION_FAILED, url);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
