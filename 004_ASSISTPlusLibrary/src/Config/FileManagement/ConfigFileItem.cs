/*
 * Represents one configuration file on disk by its full path, derives the folder and
 * extension-less name from that path, and loads the config from it on first use. Setting FullPath
 * recomputes Path and Filename, whether it is set directly, through the path constructor or by XML
 * text deserialization. Equality and hashing use only FullPath, so collections treat two items
 * with the same path as one.
 */
using System.ComponentModel;
using System.IO;
using System;
using System.Xml.Serialization;
using ASSIST_Plus.Utility.Enums;
using ASSIST_Plus.Library.ConfigMigration;

namespace ASSIST_Plus.Library.Config.FileManagement
{
    public class ConfigFileItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every field null; XmlSerializer needs this constructor and then fills FullPath
        /// from the element text.
        /// </summary>
        public ConfigFileItem()
        {

        }

        /// <summary>
        /// For "C:\Apps\run.iaa", Path becomes "C:\Apps" and Filename becomes "run".
        /// </summary>
        public ConfigFileItem(string filePath)
        {
            FullPath = filePath;
            Path = System.IO.Path.GetDirectoryName(filePath);
            Filename = System.IO.Path.GetFileNameWithoutExtension(filePath);
        }

        private AssistConfig _config;
        #region Notify Fields
        private string _fileName;
        private string _fullPath;
        private string _path;


        [XmlIgnore]
        public string Filename
        {
            get { return _fileName; }
            private set {
                if (string.Equals(_fileName, value, StringComparison.Ordinal)) return;
                _fileName = value;
                OnPropertyChanged("Filename");
            }
        }

        [XmlText]
        public string FullPath
        {
            get { return _fullPath; }
            set {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    OnPropertyChanged("FullPath");
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FullPath"));

                    Path = System.IO.Path.GetDirectoryName(value);
                    Filename = System.IO.Path.GetFileNameWithoutExtension(value);
                }
            }
        }

        [XmlIgnore]
        public string Path
        {
            get { return _path; }
            private set
            {
                if (string.Equals(_path, value, StringComparison.Ordinal)) return;
                _path = value;
                OnPropertyChanged("Path");
            }
        }
        #endregion

        /// <summary>
        /// Loaded lazily on first read: while _config is null, each read calls LoadConfig again. A
        /// config reported as an older version is migrated in place before it is returned.
        /// </summary>
        [XmlIgnore]
        public AssistConfig Config {
            get
            {
                if (_config == null && AssistConfig.LoadConfig(this, out _config) == LoadConfigResult.VersionNeedsToBeMigrated)
                {
                    AssistConfigMigration.Migrate(_config);
                }
                return _config;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #region Overrides

        /// <summary>
        /// The hash comes from FullPath alone, with 0 for a null path, matching Equals so
        /// hash-based lookups agree.
        /// </summary>
        public override int GetHashCode()
        {
            return FullPath?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is ConfigFileItem config)) return false;
            if (config.FullPath != FullPath) return false;
            return true;
        }

        #endregion
        #region NotifyPropertyChanged Handler
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
