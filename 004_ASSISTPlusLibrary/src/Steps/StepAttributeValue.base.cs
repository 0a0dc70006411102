/*
 * Stores one typed step value as an object whose allowed .NET type, default and serialization come
 * from the StepAttributeValueTypesAttribute on its value type. SetValue checks the type and
 * compares against the current value. Only on a real change does it store the value, mark it
 * unsaved and raise StepValueChanged; GetValue casts back after the same type check. ValueText
 * carries the value as JSON inside the XML element, and CreateValue builds a value holding its
 * declared default. When the value is a list of ConfigBase items, change tracking, status
 * overrides and sync checks are passed on to each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Logic.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.Attribute;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using Newtonsoft.Json;

namespace ASSIST_Plus.Library.Steps
{
    public partial class StepAttributeValue : ConfigBase
    {
        #region Variables

        /// <summary>
        /// Held untyped; GetValue casts it to the attribute's ValueType, and ValueText serializes
        /// it as JSON.
        /// </summary>
        private object _value;

        #endregion

        #region Constructor

        public StepAttributeValue()
        {
            // A new value starts as New. CreateValue resets this when change tracking is
            // inactive.
            CurrentStatus = ChangeStatus.New;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by SetValue only after a value that differs from the stored one has been stored;
        /// the arguments carry this value's type.
        /// </summary>
        public event EventHandler<StepValueChangedEventArgs> StepValueChanged;

        #endregion

        #region Properties

        [XmlAttribute("Key")]
        public string TypeText
        {
            get => Type.ToString();
            set
            {
                if (string.Equals(TypeText, value))
                    return;
                var newType = StepAttributeValueTypes.Unknown;
                if (!string.IsNullOrWhiteSpace(value))
                    Enum.TryParse(value, out newType);
                Type = newType;
                OnPropertyChanged(nameof(TypeText));
            }
        }


        private StepAttributeValueTypes _type;
        [XmlIgnore]
        public StepAttributeValueTypes Type
        {
            get => _type;
            private set
            {
                if (_type == value)
                    return;
                _type = value;
                OnPropertyChanged(nameof(TypeText));
                OnPropertyChanged(nameof(Type));
            }
        }


        [XmlText]
        public string ValueText
        {
            get
            {
                try
                {
                    // Serializes with Newtonsoft defaults, so a list comes out as a JSON array and
                    // a null value as the text null.
                    return JsonConvert.SerializeObject(_value);
                }
                catch (Exception)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();
                    // A serialization error yields an empty string, after breaking into an
                    // attached debugger.
                    return string.Empty;
                }
            }
            set
            {
                if (string.Equals(ValueText, value))
                    return;
                try
                {
                    // Deserializes into the attribute's ValueType; with no attribute the stored
                    // value is left unchanged, but the change notification still fires.
                    var type = Type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All)?.ValueType;
                    if (type != null)
                        _value = JsonConvert.DeserializeObject(value, type);
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();
                    Logger.Exception(ex, LogMessage.CONFIG_StepValue_ParseFailed);
                    // Parse failures are logged and clear the value instead of keeping the
                    // previous one.
                    _value = null;
                }
                // Unlike SetValue, this setter neither marks unsaved changes nor raises
                // StepValueChanged.
                OnPropertyChanged(nameof(ValueText));
            }
        }
        #endregion

        #region Methods

        /// <summary> Wert ausgeben, falls der Typ mit der Definition im Attribute <see cref="StepAttributeValueTypesAttribute"/> </summary>
        public T GetValue<T>()
        {
            var attribute = Type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All);

            // The requested T must be exactly ValueType; a base type or interface does not match,
            // so a List value read as IEnumerable fails.
            if (attribute.ValueType == typeof(T))
            {
                if (_value == null)
                    return default(T);

                return (T) _value;
            }

            // On a mismatch, an attached debugger breaks and default(T) is returned; without a
            // debugger, NotImplementedException is thrown.
            if (Debugger.IsAttached)
                Debugger.Break();
            else
                throw new NotImplementedException("Wert des Valuetypes stimmt nicht mit dem angeforderten Typen überein.");

            return default(T);
        }

        /// <summary> Wert setzen, falls der Typ mit der Definition im Attribute <see cref="StepAttributeValueTypesAttribute"/> </summary>
        public void SetValue<T>(T value)
        {
            var attribute = Type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All);

            if (attribute.ValueType == typeof(T))
            {
                // An equal value returns here without marking unsaved changes or raising the
                // event.
                if (Compare(value))
                    return;

                _value = value;
                SetUnsavedChanges();
                StepValueChanged?.Invoke(this, new StepValueChangedEventArgs(Type));
            }
            else
            {

                // A type mismatch breaks into an attached debugger and leaves the value unchanged;
                // otherwise it throws.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                    return;
                }
                throw new NotImplementedException("Wert des Valuetypes stimmt nicht mit dem übergebenen Typen überein.");
            }
        }
        /// <summary> Overrides the default values with the new values </summary>
        public void ApplyRangeDefaultValues(RangeValueAttribute defaults)
        {
            // überschreiben
            var numeric = Type.GetAttribute<NumericValueAttribute>(AttributeImplementationKind.All);
            // Replaces the numeric and range limits with the given values, then stores
            // defaults.DefaultValue through SetValue<int>, which succeeds only for value types
            // whose ValueType is int.
            numeric?.ForceOverride(defaults);

            var range = Type.GetAttribute<RangeValueAttribute>(AttributeImplementationKind.All);
            range?.ForceOverride(defaults);

            // neuen Defaultwert setzen
            SetValue(defaults.DefaultValue);
        }

        /// <summary>
        /// Creates a value that holds its type's declared default. With changeTrackerActive false,
        /// it is not marked as New.
        /// </summary>
        internal static StepAttributeValue CreateValue(StepAttributeValueTypes type, bool changeTrackerActive)
        {
            var newValue = new StepAttributeValue()
            {
                Type = type
            };
            // The declared default is assigned directly, without SetValue, so no event is raised
            // and no change is recorded beyond the New status set by the constructor.
            var attribute = type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All);
            
            if (attribute != null)
                newValue._value = attribute.DefaultValue;

            if (!changeTrackerActive)
                newValue.ResetChangeTracker();
            return newValue;
        }

        #endregion
        
        #region Overrrides of ConfigBase¨

        public override void Dispose()
        {
            base.Dispose();
            // Removing the whole invocation list from itself leaves the event null, dropping all
            // subscribers.
            StepValueChanged = (EventHandler<StepValueChangedEventArgs>)Delegate.RemoveAll(StepValueChanged, StepValueChanged);
            _value = null;
        }

        private bool Compare<T>(T value)
        {
            switch (Type)
            {
                // ManualSpacing is never considered equal, so every SetValue on it stores the
                // value and raises the event.
                case StepAttributeValueTypes.ManualSpacing: return false;
                // List types compare item by item through ListEqualityComparer, so a new list with
                // pending edits counts as changed.
                case StepAttributeValueTypes.Selection:     return new ListEqualityComparer<SelectionElement>().Compare(_value as IEnumerable, value as IEnumerable);
                case StepAttributeValueTypes.DispenseVolume:return new ListEqualityComparer<VolumeElement>().Compare(_value as IEnumerable, value as IEnumerable);
                case StepAttributeValueTypes.Heights:       return new ListEqualityComparer<PipettingHeights.HeightElement>().Compare(_value as IEnumerable, value as IEnumerable);
                case StepAttributeValueTypes.ManualVolume:  return new ListEqualityComparer<ManualVolumeElement>().Compare(_value as IEnumerable, value as IEnumerable);
                case StepAttributeValueTypes.SectionOffsets:return new ListEqualityComparer<SectionOffsetElement>().Compare(_value as IEnumerable, value as IEnumerable);
                // Other types use Equals on the stored value, and a null store matches only a null
                // value; for example, stored 5 against 5 is equal, but null against 5 is not.
                default:                                    return _value?.Equals(value) ?? value == null; 
            }
        }

        public override void ResetChangeTracker()
        {
            base.ResetChangeTracker();
            // Only a stored value that is a list of ConfigBase items gets the call passed on;
            // scalar values stop at the base call.
            if (_value is IEnumerable<ConfigBase> list)
                list.ForEach(i => i.ResetChangeTracker());
        }

        public override void DisableChangeTracker()
        {
            base.DisableChangeTracker();
            if (_value is IEnumerable<ConfigBase> list)
                list.ForEach(i => i.DisableChangeTracker());
        }

        public override void EnableChangeTracker()
        {
            base.EnableChangeTracker();
            if (_value is IEnumerable<ConfigBase> list)
                list.ForEach(i => i.EnableChangeTracker());
        }

        public override void OverrideCurrentStatus(ChangeStatus newStatus)
        {
            base.OverrideCurrentStatus(newStatus);
            if (_value is IEnumerable<ConfigBase> list)
                list.ForEach(i => i.OverrideCurrentStatus(newStatus));
        }

        public override bool CanSync()
        {
            if (!base.CanSync())
                return false;
            if (_value is IEnumerable<ConfigBase> list)
                foreach (var s in list)
                    if (!s.CanSync())
                        return false;
            return true;
        }

        #endregion
    }
}
