/*
 * Holds one group of step values, keyed by its group type, and keeps that collection aligned with
 * the value types listed in the type's StepAttributeGroupTypesAttribute. CreateStepValueGroup
 * fills a new group with a default value for each listed type, and GetValueItem or SetValue adds a
 * missing listed value on demand. Change tracking, status overrides, sync checks and
 * unsaved-change checks are applied to the group and passed on to the values in Values. XML
 * serialization stores the type as the Key attribute through TypeText and the values as Value
 * elements.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Logic.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.Attribute;
using System.Linq;

namespace ASSIST_Plus.Library.Steps
{
    public partial class StepAttributeGroup : ConfigBase
    {
        #region Variables
        private StepAttributeGroupTypes _type;
        private ObservableCollection<StepAttributeValue> _values = new ObservableCollection<StepAttributeValue>();
        #endregion

        #region Constructor

        public StepAttributeGroup()
        {
            CurrentStatus = ChangeStatus.New;
        }

        #endregion
        
        #region Properties

        [XmlAttribute("Key")]
        public string TypeText
        {
            get => Type.ToString();
            set
            {
                // Setting the text already shown returns early, so no change event is raised.
                if (string.Equals(TypeText, value))
                    return;
                // Blank text maps to Unknown; text that does not parse leaves the enum's default
                // value, which TryParse writes on failure.
                var newType = StepAttributeGroupTypes.Unknown;
                if (!string.IsNullOrWhiteSpace(value))
                    Enum.TryParse(value, out newType);
                Type = newType;
                OnPropertyChanged(nameof(TypeText));
            }
        }

        /// <summary> Gibt den Typ des Wertes an </summary>
        [XmlIgnore]
        public StepAttributeGroupTypes Type
        {
            get => _type;
            set
            {
                if (_type == value)
                    return;
                _type = value;
                // Notifies TypeText as well, because its getter is derived from Type.
                OnPropertyChanged(nameof(TypeText));
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary> Liste mit den möglichen Werten eines Schrittes </summary>
        [XmlArray("Values")]
        [XmlArrayItem("Value")]
        public ObservableCollection<StepAttributeValue> Values
        {
            get => _values;
            set
            {
                if (Equals(_values, value))
                    return;
                _values = value;
                OnPropertyChanged(nameof(Values));
            }
        }

        #endregion

        #region Methods

        public StepAttributeValue GetValueItem(StepAttributeValueTypes valueType)
        {
            // Returns the first existing value of that type. If none exists and the group's
            // attribute lists the type, a default value is created, added and the group marked
            // unsaved; otherwise null is returned.
            var current = Values.FirstOrDefault(i => i.Type == valueType);
            if (current == null)
            {
                var groupType = Type.GetAttribute<StepAttributeGroupTypesAttribute>(AttributeImplementationKind.All);
                if (groupType != null && groupType.Values.Contains(valueType))
                {
                    // The new item uses the group's current tracker state, so it is only marked
                    // New while tracking is active.
                    current = StepAttributeValue.CreateValue(valueType, _changeTrackerActive);
                    Values.Add(current);
                    SetUnsavedChanges();
                }
            }

            return current;
        }

        #endregion

        #region Overrides of ConfigBase

        /// <summary>
        /// Resets each value's tracker as well as the group's own, since UnsavedChanges and CanSync
        /// also consult the values.
        /// </summary>
        public override void ResetChangeTracker()
        {
            if (!Values.IsNullOrEmpty())
                Values.ForEach(s => s.ResetChangeTracker());
            base.ResetChangeTracker();
        }

        /// <summary>
        /// Applies the status to the group first, then to each value.
        /// </summary>
        public override void OverrideCurrentStatus(ChangeStatus newStatus)
        {
            base.OverrideCurrentStatus(newStatus);
            if (!Values.IsNullOrEmpty())
                Values.ForEach(s => s.OverrideCurrentStatus(newStatus));
        }

        /// <summary>
        /// The group can sync only if it and every value can; the first value that cannot stops the
        /// loop.
        /// </summary>
        public override bool CanSync()
        {
            if (!base.CanSync())
                return false;
            foreach (var value in Values)
                if (!value.CanSync())
                    return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Goes through GetValueItem, so reading a listed but absent type first creates it with its
        /// default and marks the group unsaved.
        /// </summary>
        public T GetValue<T>(StepAttributeValueTypes valueType)
        {
            return GetValueItem(valueType).GetValue<T>();
        }

        /// <summary>
        /// Finds or creates the value the same way as GetValueItem, then hands the new value to it,
        /// where the type check and change detection happen.
        /// </summary>
        public void SetValue<T>(StepAttributeValueTypes valueType, T value)
        {
            var current = Values.FirstOrDefault(i => i.Type == valueType);
            if (current == null)
            {
                var groupType = Type.GetAttribute<StepAttributeGroupTypesAttribute>(AttributeImplementationKind.All);
                if (groupType != null && groupType.Values.Contains(valueType))
                {
                    current = StepAttributeValue.CreateValue(valueType, _changeTrackerActive);
                    Values.Add(current);
                    SetUnsavedChanges();
                }
            }

            current.SetValue(value);
        }

        /// <summary>
        /// Turns tracking on for the group before its values.
        /// </summary>
        public override void EnableChangeTracker()
        {
            base.EnableChangeTracker();

            if (!Values.IsNullOrEmpty())
                Values.ForEach(v => v.EnableChangeTracker());
        }

        public override void DisableChangeTracker()
        {
            base.DisableChangeTracker();
            if (!Values.IsNullOrEmpty())
                Values.ForEach(v => v.DisableChangeTracker());
        }

        /// <summary>
        /// True if the group itself or any value has unsaved edits; a null or empty Values leaves
        /// only the group's own state.
        /// </summary>
        public override bool UnsavedChanges()
        {
            if (base.UnsavedChanges())
                return true;

            if(!Values.IsNullOrEmpty())
                foreach (var value in Values)
                    if (value.UnsavedChanges())
                        return true;
            return false;
        }

        public override void Dispose()
        {
            base.Dispose();
            Values.DisposeList();
        }

        /// <summary>
        /// Example: for a group type whose attribute lists three value types, the result holds
        /// three values in that order, each with its declared default. A type without the attribute
        /// gives an empty group.
        /// </summary>
        internal static StepAttributeGroup CreateStepValueGroup(StepAttributeGroupTypes type, bool changeTrackerActive)
        {
            var newValues = new StepAttributeGroup()
            {
                Type = type
            };
            var attribute = type.GetAttribute<StepAttributeGroupTypesAttribute>(AttributeImplementationKind.All);
            if (attribute != null)
                newValues.Values.AddRange(attribute.Values.Select(s => StepAttributeValue.CreateValue(s, changeTrackerActive)));

            // With tracking inactive, the freshly built group and its values are not reported as
            // New or unsaved.
            if (!changeTrackerActive)
                newValues.ResetChangeTracker();

            return newValues;
        }
    }
}
