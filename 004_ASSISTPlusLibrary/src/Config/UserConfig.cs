/*
 * Holds per-user application settings that are XML-serialized: recent and sample configuration
 * files, ignored COM ports, last used directories and port, labware library paths, a
 * per-labware-type "only favourites" flag and report parameters. Each setter stores a value only
 * when it differs and then raises PropertyChanged with the property name, so UI bindings refresh.
 * Recent files form a most-recent-first list capped at MAX_RECENTFILES. Sample files are not
 * serialized; they are rebuilt by scanning a folder next to the running executable. Labware
 * favourite flags are toggled and read by the labware class's simple type name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Serialization;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.Library.Config
{
    public class UserConfig : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Upper bound on RecentFiles after AddConfigToRecent; as a public const, its value is
        /// compiled into callers.
        /// </summary>
        public const int MAX_RECENTFILES = 10;
        /// <summary>
        /// Appended directly to the executable's directory name, which has no trailing separator,
        /// so the leading slash is needed.
        /// </summary>
        private const string PATH_SAMPLEAPPS = "/SampleApplications/";

        #region Notify Properties

        private string _userName;
        private ObservableCollection<ConfigFileItem> _recentFiles;
        private ObservableCollection<ConfigFileItem> _sampleFiles;
        private List<Pair<string, bool>> _ignorePortList;
        private string _lastSaveDirectory;
        private string _lastOpenDirectory;

        /// <summary>
        /// Per-type display flags, each toggled by ChangeLabwareShowFavorite and read by
        /// GetLabwareShowFavorite through its matching property.
        /// </summary>
        private bool _pipettes_OnlyFavourites;
        private bool _tip_OnlyFavourites;
        private bool _decks_OnlyFavourites;
        private bool _reservoirs_OnlyFavourites;
        private bool _plates_OnlyFavourites;
        private bool _tubeholder_OnlyFavourites;
        private string _userLibrary;
        private string _ixverenLibrary;
        private string _userConfigFile;
        private bool _testModeActive;
        private string _lastUsedCOMPort;
        private ParameterContainer _reportParameterContainer;

        #endregion

        #endregion
        
        public UserConfig()
        {
            UserName = WindowsIdentity.GetCurrent().Name;
            RecentFiles = new ObservableCollection<ConfigFileItem>();
            SampleFiles = new ObservableCollection<ConfigFileItem>();
            // LabwareFavorites has no setter, so this instance is the only list it ever exposes;
            // callers change it by editing its contents.
            LabwareFavorites = new List<LabwareFavoriteItem>();
            IgnorePortList = new List<Pair<string, bool>>();
            ReportParameterContainer = new ParameterContainer();
        }

        //Set Class Methods
        public void AddConfigToRecent(ConfigFileItem file)
        {
            // ConfigFileItem equality is by FullPath, so a distinct item for an already listed
            // path is found and removed. The new instance then takes the front slot instead of
            // becoming a duplicate.
            if (RecentFiles.Contains(file))
            {
                RecentFiles.Remove(file);
            }
            RecentFiles.Insert(0, file);
            // Trimming replaces the collection instance, which raises a RecentFiles property
            // change. With 10 entries and a new path, the count reaches 11 and Take keeps the
            // first 10, dropping the oldest; a path already present leaves the count unchanged.
            if (RecentFiles.Count > MAX_RECENTFILES)
            {
                RecentFiles = new ObservableCollection<ConfigFileItem>(RecentFiles.Take(MAX_RECENTFILES));
            }
        }

        // Set Labware extensions
        public void ChangeLabwareShowFavorite(Type labwareType)
        {
            // Matching uses only Type.Name, so a class with one of these simple names in any
            // namespace toggles that flag. Each call flips the current value, so two calls restore
            // it. An unknown name changes nothing and only pauses an attached debugger.
            if (labwareType.Name == "Pipette")
            {
                Pipettes_OnlyFavourites = !Pipettes_OnlyFavourites;
            }
            else if (labwareType.Name == "Tip")
            {
                Tip_OnlyFavourites = !Tip_OnlyFavourites;
            }
            else if (labwareType.Name == "Deck")
            {
                Decks_OnlyFavourites = !Decks_OnlyFavourites;
            }
            else if (labwareType.Name == "Reservoir")
            {
                Reservoirs_OnlyFavourites = !Reservoirs_OnlyFavourites;
            }
            else if (labwareType.Name == "Plate")
            {
                Plates_OnlyFavourites = !Plates_OnlyFavourites;
            }
            else if (labwareType.Name == "Tubeholder")
            {
                Tubeholder_OnlyFavourites = !Tubeholder_OnlyFavourites;
            }
            else
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
        }

        /// <summary>
        /// Returns the flag selected by the same simple type names that ChangeLabwareShowFavorite
        /// toggles; any other name gives false.
        /// </summary>
        public bool GetLabwareShowFavorite(Type labwareType)
        {
            switch (labwareType.Name)
            {
                case "Pipette":
                    return Pipettes_OnlyFavourites;
                case "Tip":
                    return Tip_OnlyFavourites;
                case "Deck":
                    return Decks_OnlyFavourites;
                case "Reservoir":
                    return Reservoirs_OnlyFavourites;
                case "Plate":
                    return Plates_OnlyFavourites;
                case "Tubeholder":
                    return Tubeholder_OnlyFavourites;
                default:
                    if (Debugger.IsAttached) Debugger.Break();
                    break;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds SampleFiles from the *.iaa files in the SampleApplications folder beside the
        /// running executable. A missing folder yields an empty list. An IOException is logged and
        /// the files collected before it are still used, while other exception types propagate
        /// before SampleFiles is touched.
        /// </summary>
        public void ReadSampleApplications()
        {
            List<ConfigFileItem> sampleFiles = new List<ConfigFileItem>();
            try
            {
                DirectoryInfo dir =
                    new DirectoryInfo(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) +
                                      PATH_SAMPLEAPPS);
                if (dir.Exists)
                {
                    foreach (FileInfo fi in dir.GetFiles("*.iaa"))
                    {
                        // Each file becomes an item whose Path and Filename are derived from its
                        // full name.
                        sampleFiles.Add(new ConfigFileItem(fi.FullName));
                    }
                }
            }
            catch (IOException ioe)
            {
                Logger.Exception(ioe, LogMessage.CONFIG_SampleApplications_ReadFailed);
            }

            (SampleFiles ?? (SampleFiles = new ObservableCollection<ConfigFileItem>())).Clear();
            // The existing collection is cleared and refilled rather than replaced, so bindings to
            // it receive collection events; it is created first if a setter left it null. The
            // Contains check drops items whose FullPath matches one already added.
            foreach (ConfigFileItem item in sampleFiles)
            {
                if(!SampleFiles.Contains(item))
                    SampleFiles.Add(item);
            }
        }

        #region Notify Properties

        /// <summary>
        /// Static, so XmlSerializer does not write it. The relative path resolves against the
        /// process's current directory, not the executable's folder.
        /// </summary>
        public static string DefaultUserConfigFile = @".\UserConfig.xml";

        /// <summary>
        ///     User Name used for logging and history.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Ordinal comparison means a value differing only in case still counts as a change
                // and raises the event; the other string setters here follow the same pattern.
                if (string.Equals(_userName, value, StringComparison.Ordinal)) return;
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        ///     List of recent files.
        /// </summary>
        public ObservableCollection<ConfigFileItem> RecentFiles
        {
            get { return _recentFiles; }
            set {
                // Only a new instance raises this event; adding or removing items is reported by
                // the collection's own CollectionChanged.
                if (ReferenceEquals(_recentFiles, value)) return;
                _recentFiles = value;
                OnPropertyChanged("RecentFiles");
            }
        }

        /// <summary>
        ///     List of "Sample Applications".
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ConfigFileItem> SampleFiles
        {
            get { return _sampleFiles; }
            set
            {
                if (ReferenceEquals(_sampleFiles, value)) return;
                _sampleFiles = value;
                OnPropertyChanged("SampleFiles");
            }
        }

        /// <summary>
        ///     List of previously added Labware Favorites.
        /// </summary>
        public List<LabwareFavoriteItem> LabwareFavorites { get; }

        /// <summary>
        ///     List of ignored COM Ports.
        /// </summary>
        public List<Pair<string, bool>> IgnorePortList
        {
            get { return _ignorePortList; }
            set {
                // List<T> raises no change events, so edits to the list's contents are not
                // announced; only replacing the list raises IgnorePortList.
                if (ReferenceEquals(_ignorePortList, value)) return;
                _ignorePortList = value;
                OnPropertyChanged("IgnorePortList");
            }
        }

        /// <summary>
        ///     The last save Directory.
        /// </summary>
        public string LastSaveDirectory
        {
            get { return _lastSaveDirectory; }
            set
            {
                if (string.Equals(_lastSaveDirectory, value, StringComparison.Ordinal)) return;
                _lastSaveDirectory = value;
                OnPropertyChanged("LastSaveDirectory");
            }
        }

        /// <summary>
        ///     The last open Directory.
        /// </summary>
        public string LastOpenDirectory
        {
            get { return _lastOpenDirectory; }
            set
            {
                if (string.Equals(_lastOpenDirectory, value, StringComparison.Ordinal)) return;
                _lastOpenDirectory = value;
                OnPropertyChanged("LastOpenDirectory");
            }
        }

        /// <summary>
        ///     Whether the Pipettes list is display only Favorites.
        /// </summary>
        public bool Pipettes_OnlyFavourites
        {
            get { return _pipettes_OnlyFavourites; }
            set
            {
                // Setting the same value raises nothing, so each toggle through
                // ChangeLabwareShowFavorite raises exactly one event.
                if (_pipettes_OnlyFavourites == value) return;
                _pipettes_OnlyFavourites = value;
                OnPropertyChanged("Pipettes_OnlyFavourites");
            }
        }

        /// <summary>
        ///     Whether the Tips list is display only Favorites.
        /// </summary>
        public bool Tip_OnlyFavourites
        {
            get { return _tip_OnlyFavourites; }
            set
            {
                if (_tip_OnlyFavourites == value) return;
                _tip_OnlyFavourites = value;
                OnPropertyChanged("Tip_OnlyFavourites");
            }
        }

        /// <summary>
        ///     Whether the Decks list is display only Favorites.
        /// </summary>
        public bool Decks_OnlyFavourites
        {
            get { return _decks_OnlyFavourites; }
            set
            {
                if (_decks_OnlyFavourites == value) return;
                _decks_OnlyFavourites = value;
                OnPropertyChanged("Decks_OnlyFavourites");
            }
        }

        /// <summary>
        ///     Whether the Reservoirs list is display only Favorites.
        /// </summary>
        public bool Reservoirs_OnlyFavourites
        {
            get { return _reservoirs_OnlyFavourites; }
            set
            {
                if (_reservoirs_OnlyFavourites == value) return;
                _reservoirs_OnlyFavourites = value;
                OnPropertyChanged("Reservoirs_OnlyFavourites");
            }
        }

        /// <summary>
        ///     Whether the Plates list is display only Favorites.
        /// </summary>
        public bool Plates_OnlyFavourites
        {
            get { return _plates_OnlyFavourites; }
            set
            {
                if (_plates_OnlyFavourites == value) return;
                _plates_OnlyFavourites = value;
                OnPropertyChanged("Plates_OnlyFavourites");
            }
        }


        /// <summary>
        ///     Whether the Tubeholders list is display only Favorites.
        /// </summary>
        public bool Tubeholder_OnlyFavourites
        {
            get { return _tubeholder_OnlyFavourites; }
            set
            {
                if (_tubeholder_OnlyFavourites == value) return;
                _tubeholder_OnlyFavourites = value;
                OnPropertyChanged("Tubeholder_OnlyFavourites");
            }
        }

        /// <summary>
        ///     The user library of Labware.
        /// </summary>
        public string UserLibrary
        {
            get { return _userLibrary; }
            set
            {
                if (string.Equals(_userLibrary, value, StringComparison.Ordinal)) return;
                _userLibrary = value;
                OnPropertyChanged("UserLibrary");
            }
        }

        /// <summary>
        ///     The Ixveren library of Labware.
        /// </summary>
        public string IxverenLibrary
        {
            get { return _ixverenLibrary; }
            set
            {
                if (string.Equals(_ixverenLibrary, value, StringComparison.Ordinal)) return;
                _ixverenLibrary = value;
                OnPropertyChanged("IxverenLibrary");
            }
        }

        /// <summary>
        ///     The user Configuration file.
        /// </summary>
        public string UserConfigFile
        {
            get { return _userConfigFile; }
            set
            {
                if (string.Equals(_userConfigFile, value, StringComparison.Ordinal)) return;
                _userConfigFile = value;
                OnPropertyChanged("UserConfigFile");
            }
        }

        public bool TestModeActive
        {
            get { return _testModeActive; }
            set {
                if (_testModeActive == value) return;
                _testModeActive = value;
                OnPropertyChanged("TestModeActive");
            }
        }

        public string LastUsedCOMPort
        {
            get { return _lastUsedCOMPort; }
            set
            {
                if (string.Equals(_lastUsedCOMPort, value, StringComparison.Ordinal)) return;
                _lastUsedCOMPort = value;
                OnPropertyChanged("LastUsedCOMPort");
            }
        }

        /// <summary>
        /// XmlElement renames the serialized element to ReportParameters.
        /// </summary>
        [XmlElement("ReportParameters")]
        public ParameterContainer ReportParameterContainer
        {
            get { return _reportParameterContainer; }
            set
            {
                // Uses object.Equals, so whether assigning an equal but distinct container raises
                // the event depends on ParameterContainer's Equals.
                if (Equals(_reportParameterContainer, value)) return;
                _reportParameterContainer = value;
                OnPropertyChanged("ReportParameterContainer");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region NotifyPropertyChanged Handler

        /// <summary>
        /// Virtual so a derived class can intercept or extend notifications; every property setter
        /// in this class routes through it.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
