using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ASSIST_Plus.Logic.Enums;
using Newtonsoft.Json;

namespace ASSIST_Plus.Logic.BuisnessObjects
{
    /// <summary>
    /// Base of every configuration object: property change notification, change tracking and a
    /// switch for the validation. The change tracker is active unless paused (DisableChangeTracker
    /// until EnableChangeTracker, or while a step value is filled from JSON). A change reported through
    /// OnPropertyChanged marks the object as unsaved and a saved object as changed while the tracker
    /// is active; InvokePropertyChanged only notifies. ResetChangeTracker, after a load or save,
    /// makes the current state the saved one.
    /// </summary>
    public class ConfigBase : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        protected bool _unsavedChanges;
        protected bool _changeTrackerActive = true;
        private ChangeStatus _currentStatus;

        #endregion

        public ConfigBase()
        {
            PropertyChanged += ConfigPropertyChanged;
        }

        #region Properties

        [XmlIgnore]
        [JsonIgnore]
        public uint ConfigVersion { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public ChangeStatus CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                if (_currentStatus == value) return;
                _currentStatus = value;
                OnPropertyChanged();
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool SupressValidation { get; private set; }

        #endregion

        #region Change tracking

        public virtual bool UnsavedChanges()
        {
            return _unsavedChanges;
        }

        public virtual void ResetChangeTracker()
        {
            _unsavedChanges = false;
            CurrentStatus = ChangeStatus.Saved;
        }

        public virtual void EnableChangeTracker()
        {
            _changeTrackerActive = true;
        }

        public virtual void DisableChangeTracker()
        {
            _changeTrackerActive = false;
        }

        public virtual void OverrideCurrentStatus(ChangeStatus newStatus)
        {
            CurrentStatus = newStatus;
        }

        /// <summary>
        /// Only a configuration without unsaved changes can be synchronized with a device.
        /// </summary>
        public virtual bool CanSync()
        {
            return !_unsavedChanges;
        }

        protected void SetUnsavedChanges()
        {
            if (_changeTrackerActive)
            {
                _unsavedChanges = true;
                if (CurrentStatus == ChangeStatus.Saved)
                    CurrentStatus = ChangeStatus.Changed;
            }
        }

        [OnDeserializing]
        private void PauseChangeTracker(StreamingContext context)
        {
            _changeTrackerActive = false;
        }

        [OnDeserialized]
        private void ResumeChangeTracker(StreamingContext context)
        {
            _changeTrackerActive = true;
        }

        #endregion

        #region Validation

        public virtual void EnableValidation()
        {
            SupressValidation = false;
        }

        public virtual void DisableValidation()
        {
            SupressValidation = true;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Marks a change while the tracker is active; the status itself is no change of content.
        /// </summary>
        protected virtual void ConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(CurrentStatus))
                SetUnsavedChanges();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged for the listeners only, without marking a change.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            var tracker = _changeTrackerActive;
            _changeTrackerActive = false;
            try
            {
                OnPropertyChanged(propertyName);
            }
            finally
            {
                _changeTrackerActive = tracker;
            }
        }

        #endregion

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
