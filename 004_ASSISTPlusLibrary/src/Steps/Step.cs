/*
 * Models one pipetting step. Its type and value groups go to XML by type name, while runtime
 * values, validation results and the simulation flag stay out of the file. CreateStep builds the
 * groups listed by the type's StepTypesAttribute, and GetValueGroup adds a missing listed group on
 * demand and wires it. Value changes in wired groups pass through StepValueChanged, which raises
 * ValidationNeeded and sets ResetSimulation; InitChangeEvents must run again whenever groups are
 * replaced, as ApplyFormat does. Change tracking, unsaved-change checks, status overrides and sync
 * checks go from the base class into each group. InsertDefaultData layers pipette defaults, shared
 * step defaults and type-specific overrides with validation paused, and GetStepTabs picks the UI
 * tabs from the type and a few current values.
 */
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.DefaultProvider;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.Attribute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library.Steps
{
    /// <summary>
    /// The debugger shows each step as its type and GUID, which tells apart several steps of the
    /// same type in a list.
    /// </summary>
    [DebuggerDisplay("Type: {Type} GUID: {ID.ToString()}")]
    public class Step : ConfigBase
    {
        #region Private Fields

        /// <summary>
        /// Starts as Unknown, so a loaded step with no Type element keeps Unknown, because the
        /// TypeText setter never runs for it.
        /// </summary>
        private StepTypes stepType = StepTypes.Unknown;
        /// <summary>
        /// Created non-null so CreateStep and GetValueGroup can add groups without a null check.
        /// </summary>
        private ObservableCollection<StepAttributeGroup> valueGroups = new ObservableCollection<StepAttributeGroup>();
        private Guid id;
        private string description;
        /// <summary>
        /// Keyed by caller-chosen strings; SetRuntimeValue overwrites an existing key instead of
        /// throwing.
        /// </summary>
        private Dictionary<string, object> runtimeValues = new Dictionary<string, object>();
        private bool isNew;
        /// <summary>
        /// One entry per group type, each holding that group's failed-rule messages as passed to
        /// SetStepValidation; a later call for the same type replaces the earlier collection.
        /// </summary>
        private Dictionary<StepAttributeGroupTypes, ICollection> stepValidation = new Dictionary<StepAttributeGroupTypes, ICollection>();
        private bool resetSimulation;

        #endregion Private Fields

        #region Public Constructors

        public Step()
        { }

        #endregion Public Constructors

        #region Events
        /// <summary>
        /// This event occurs if a format is applied wie "Apply Formats"
        /// </summary>
        public event EventHandler FormatApplied;

        /// <summary>
        /// This Event occurs, when the validation of a step changes.
        /// </summary>
        public event EventHandler ValidationChanged;

        /// <summary>
        /// This event ouccurs, when the property is changed to invoke the step validation.
        /// </summary>
        public event EventHandler<StepValueChangedEventArgs> ValidationNeeded; 

        #endregion

        #region Public Properties
        /// <summary>
        /// The Name of the step.
        /// </summary>
        [XmlElement("Type")]
        public string TypeText
        {
            get
            {
                // Writes the enum member name, e.g. StepTypes.Mix is stored as "Mix".
                return this.Type.ToString();
            }
            set
           {
                // The ordinal comparison makes assigning the current text a no-op, so loading the
                // same type raises no change.
                if (string.Equals(this.TypeText, value, StringComparison.Ordinal))
                    return;

                var step = StepTypes.Unknown;
                // Worked cases: "Mix" parses to StepTypes.Mix; null, empty or whitespace skips
                // parsing and stays Unknown; text that names no member, including "mix" because
                // this overload is case-sensitive, fails and is forced back to Unknown.
                if (!string.IsNullOrWhiteSpace(value) && !Enum.TryParse<StepTypes>(value, out step))
                    step = StepTypes.Unknown;

                // Going through Type also raises the notifications for Name and both image paths,
                // which depend on the type.
                this.Type = step;
                this.OnPropertyChanged(nameof(this.TypeText));
            }
        }

        /// <summary>
        /// The type of the step, using the enum to set it.
        /// </summary>
        [XmlIgnore]
        public StepTypes Type
        {
            get
            {
                return stepType;
            }
            set
            {
                // The early return keeps a repeated assignment from raising five change
                // notifications.
                if (stepType == value)
                    return;
                stepType = value;

                // Name, ImageSource and ImageSourceActive are computed from the type and have no
                // setters, so they are announced here for bindings to refresh.
                OnPropertyChanged(nameof(TypeText));
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(ImageSource));
                OnPropertyChanged(nameof(ImageSourceActive));
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// The groups with the values of the step.
        /// </summary>
        [XmlArrayItem("ValueGroup")]
        [XmlArray("ValueGroups")]
        public ObservableCollection<StepAttributeGroup> ValueGroups
        {
            get
            {
                return valueGroups;
            }

            set
            {
                // object.Equals compares the collection by reference, so only a different instance
                // raises a change. Replacing the collection does not subscribe to its values;
                // InitChangeEvents has to run afterwards for their changes to reach
                // StepValueChanged.
                if (object.Equals(valueGroups, value))
                    return;
                valueGroups = value;
                OnPropertyChanged(nameof(ValueGroups));
            }
        }
        /// <summary>
        /// The values which are available in runtime but not stored in the method file.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, object> RuntimeValues
        {
            get
            {
                return runtimeValues;
            }

            // Private, so other code changes entries only through SetRuntimeValue; Dispose uses it
            // to null the dictionary.
            private set
            {
                if (object.Equals(runtimeValues, value))
                    return;
                runtimeValues = value;
                OnPropertyChanged(nameof(RuntimeValues));
            }
        }

        /// <summary>
        /// The name of the step, devired from the Type.
        /// </summary>
        public string Name
        {
            get
            {
                // Read from the StepTypesAttribute on the enum member; a member without that
                // attribute yields a null name.
                return Type.GetAttribute<StepTypesAttribute>(AttributeImplementationKind.Enum)?.Name;
            }
        }
        /// <summary>
        /// The ID of the step.
        /// </summary>
        public Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                if (EqualityComparer<Guid>.Default.Equals(id, value))
                    return;
                id = value;
                OnPropertyChanged(nameof(ID));
            }
        }

        /// <summary>
        /// The source of the Icon used in the UI.
        /// </summary>
        public string ImageSource
        {
            get
            {
                // The file name is the type's member name plus .png; the active icon below uses
                // the same name with -active before the extension.
                return "/VIALAB;component/Images/Steps/" + Type.ToString() + ".png";
            }
        }
        /// <summary>
        /// The source of the active Icon used in the UI.
        /// </summary>
        public string ImageSourceActive
        {
            get
            {
                return "/VIALAB;component/Images/Steps/" + Type.ToString() + "-active.png";
            }
        }
        /// <summary>
        /// The description added for the step.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                // The ordinal comparison means a change in letter case alone still counts as a
                // change.
                if (string.Equals(description, value, StringComparison.Ordinal))
                    return;
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        /// <summary>
        /// Marks a step, if it was added newly by the user.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isNew;
            }

            set
            {
                if (isNew == value)
                    return;
                isNew = value;
                OnPropertyChanged(nameof(IsNew));
            }
        }

        /// <summary>
        /// Contains the Messages of failed rules devided in the different types.
        /// </summary>
        [XmlIgnore]
        public Dictionary<StepAttributeGroupTypes, ICollection> StepValidation
        {
            get
            {
                return stepValidation;
            }

            // Private, so only Dispose replaces the dictionary; SetStepValidation edits entries in
            // place.
            private set
            {
                if (object.Equals(stepValidation, value))
                    return;
                stepValidation = value;
                OnPropertyChanged(nameof(StepValidation));
            }
        }


        /// <summary>
        /// Set true on creation and on every value change; nothing in this class sets it back to
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool ResetSimulation
        {
            get
            {
                return resetSimulation;
            }

            set
            {
                if (resetSimulation == value)
                    return;
                resetSimulation = value;
                OnPropertyChanged(nameof(ResetSimulation));
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Creates a step based on the Step type, including the values needed for it.
        /// </summary>
        /// <param name="type">The step type to create.</param>
        /// <returns>A newly created step.</returns>
        public static Step CreateStep(StepTypes type)
        {
            var step = new Step();
            // Each created step gets a fresh GUID, so two steps of the same type stay
            // distinguishable.
            step.ID = Guid.NewGuid();
            step.Type = type;
            // ManualFilling and ManualFilling_First start with IsNew false, and every other type
            // starts as new; e.g. CreateStep(StepTypes.Mix) gives IsNew true.
            step.IsNew = type != StepTypes.ManualFilling && type != StepTypes.ManualFilling_First;
            // A new step starts flagged the same way as a step whose values just changed.
            step.ResetSimulation = true;
            //Activates Tracking of new Steps -> should be no Changes yet
            var attribute = type.GetAttribute<StepTypesAttribute>(AttributeImplementationKind.Enum);
            // A type without StepTypesAttribute gets no groups, and GetValueGroup then cannot
            // create any for it either.
            if (attribute != null)
            {
                foreach (var group in attribute.Groups)
                {
                    // The second argument is the same kind of flag GetValueGroup passes as the
                    // step's tracker state; here it is always true.
                    var g = StepAttributeGroup.CreateStepValueGroup(group, true);
                    step.ValueGroups.Add(g);
                    foreach (var v in g.Values)
                    {
                        // Only value events are wired here, not the group's CollectionChanged, so
                        // a value a group adds later is wired only after InitChangeEvents runs.
                        v.StepValueChanged += step.StepValueChanged;
                    }
                }
            }
            return step;
        }

        /// <summary>
        /// <see cref="ConfigBase.UnsavedChanges"/>
        /// </summary>
        /// <returns>Yes or No.</returns>
        public override bool UnsavedChanges()
        {
            // The base state is checked first, and the first group with unsaved changes ends the
            // loop; the result is true if the step or any group has changes.
            var baseBool = base.UnsavedChanges();
            if (baseBool == true)
                return true;
            // A null or empty ValueGroups counts as no changes from the groups.
            if (!ValueGroups.IsNullOrEmpty())
            {
                foreach (var v in ValueGroups)
                {
                    if (v.UnsavedChanges() == true)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <see cref="ConfigBase.EnableChangeTracker"/>
        /// </summary>
        public override void EnableChangeTracker()
        {
            // Base first, then each current group, so afterwards the step and all its groups track
            // changes; groups added later take the flag GetValueGroup passes.
            base.EnableChangeTracker();
            if (!ValueGroups.IsNullOrEmpty())
            {
                ValueGroups.ForEach(v => v.EnableChangeTracker());
            }
        }

        /// <summary>
        /// <see cref="ConfigBase.DisableChangeTracker"/>
        /// </summary>
        public override void DisableChangeTracker()
        {
            // Same cascade as EnableChangeTracker, so the step and its current groups stop
            // tracking together.
            base.DisableChangeTracker();
            if (!ValueGroups.IsNullOrEmpty())
            {
                ValueGroups.ForEach(v => v.DisableChangeTracker());
            }
        }

        /// <summary>
        /// <see cref="ConfigBase.OverrideCurrentStatus(ChangeStatus)"/>
        /// </summary>
        /// <param name="newStatus">The new status</param>
        public override void OverrideCurrentStatus(Logic.Enums.ChangeStatus newStatus)
        {
            // The status goes into every group, so the step and its groups report the same status
            // afterwards.
            base.OverrideCurrentStatus(newStatus);
            if (!ValueGroups.IsNullOrEmpty())
            {
                ValueGroups.ForEach(v => v.OverrideCurrentStatus(newStatus));
            }
        }

        /// <summary>
        /// Ensures, that all childs are ready to be synced in the database.
        /// </summary>
        /// <returns>True if everything can be synced.</returns>
        public override bool CanSync()
        {
            // Stops at the first failure; the result is true only if the step itself and every
            // group can sync.
            if (base.CanSync() == false)
                return false;
            foreach (var v in this.ValueGroups)
            {
                if (v.CanSync() == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Applies all Values from one step to another.
        /// </summary>
        /// <param name="other">The step used to copy the values from.</param>
        /// <remarks>The IDs and Types of the steps are kept intact on the target step.</remarks>
        public void ApplyFormat(Step other)
        {
            // The target's own groups are replaced by clones of the other step's groups, so the
            // two steps share no group objects afterwards; the cloned values are wired to
            // StepValueChanged.
            ValueGroups.Clear();
            // Each group is cloned, so the source step's groups are left untouched; IDs, Type and
            // Description of this step are not changed.
            ValueGroups.AddRange(other.ValueGroups.Select(x => x.Clone()));
            InitChangeEvents();
            // Raised only after the groups are replaced and wired, so handlers see the copied
            // values.
            FormatApplied?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Returns the step value group of a specific type on the current step.
        /// </summary>
        /// <param name="groupType">The group type which should be returned.</param>
        /// <returns>The corresponding value group, if exists. Otherwise NULL.</returns>
        public StepAttributeGroup GetValueGroup(StepAttributeGroupTypes groupType)
        {
            // If several groups share a type, the first one is returned.
            var result = ValueGroups.FirstOrDefault(i => i.Type == groupType);
            if (result == null)
            {
                var attribute = this.Type.GetAttribute<StepTypesAttribute>(AttributeImplementationKind.Enum);
                // A missing group is created only when the step type's attribute lists it; asking
                // for a group the attribute does not list returns null and adds nothing.
                if (attribute != null && attribute.Groups.Contains(groupType))
                {
                    // The new group takes over the step's current tracker flag, matching groups
                    // set up by EnableChangeTracker or DisableChangeTracker.
                    result = StepAttributeGroup.CreateStepValueGroup(groupType, _changeTrackerActive);
                    this.ValueGroups.Add(result);
                    // Adding a group changes what gets saved, so the step is marked unsaved even
                    // though no value was edited; InsertDefaultData and GetStepTabs can cause this
                    // through their lookups.
                    this.SetUnsavedChanges();
                    // Wires the new group's values and its value collection to this step.
                    InitChangeEvents();
                }
            }

            return result;
        }

        /// <summary>
        /// <see cref="ConfigBase.ResetChangeTracker"/>
        /// </summary>
        public override void ResetChangeTracker()
        {
            // Groups are reset before the base state.
            if (!ValueGroups.IsNullOrEmpty())
            {
                ValueGroups.ForEach(s => s.ResetChangeTracker());
            }
            base.ResetChangeTracker();
        }

        /// <summary>
        /// Initializes the events.
        /// </summary>
        public void InitChangeEvents()
        {
            foreach (var g in ValueGroups)
            {
                // Values a group adds later (GetValueItem, SetValue) are wired as well.
                g.Values.CollectionChanged -= Values_CollectionChanged;
                g.Values.CollectionChanged += Values_CollectionChanged;
                foreach (var v in g.Values)
                {
                    v.StepValueChanged -= StepValueChanged;
                    v.StepValueChanged += StepValueChanged;
                }
            }
        }

        /// <summary>
        /// Any add, remove or replace in a group's values reruns the full wiring over all groups;
        /// the remove-then-add pairs make that harmless.
        /// </summary>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => InitChangeEvents();

        /// <summary>
        /// RAises the Event if a Value changed in one of the Value Groups.
        /// </summary>
        /// <param name="sender">The Target which changed the value.</param>
        /// <param name="e">The <see cref="EventArgs"/> describing the change.</param>
        private void StepValueChanged(object sender, StepValueChangedEventArgs e)
        {
            // The step, not the changed value, is the sender, and the original arguments are
            // passed on; while SupressValidation is true no validation request goes out.
            if(this.ValidationNeeded != null && !this.SupressValidation)
                ValidationNeeded.Invoke(this, e);
            // Set on every value change, even when validation is suppressed.
            ResetSimulation = true;
        }

        /// <summary>
        /// Inserts default values of a pipette into corresponding values of a step, if they are not already set.
        /// </summary>
        /// <param name="pipette">The pipette instance used to get the default values.</param>
        public void InsertDefaultData(Pipette pipette)
        {
            //Disable Validation for performance reasons
            DisableValidation();
            
           
            // Pipette defaults only fill volumes: first and last dispense for RepeatDispense steps
            // and the source and target mix volumes.
            if(pipette.PipetteDefaults != null)
            {
                //Pipetting
                var valueGroup = GetValueGroup(StepAttributeGroupTypes.Pipetting);
                // Other step types may still have had the Pipetting group created by the lookup
                // above but receive no dispense volumes.
                if(valueGroup != null && Type == StepTypes.RepeatDispense)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.LastDispenseVolume, pipette.PipetteDefaults.LastDispense);
                    valueGroup.SetValue(StepAttributeValueTypes.FirstDispenseVolume, pipette.PipetteDefaults.FirstDispense);

                }

                //Mix on Source
                valueGroup = GetValueGroup(StepAttributeGroupTypes.SourceMix);
                if (valueGroup != null)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.MixVolume, pipette.PipetteDefaults.SourceMixVolume);
                }

                //Mix on Target
                valueGroup = GetValueGroup(StepAttributeGroupTypes.TargetMix);
                if (valueGroup != null)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.MixVolume, pipette.PipetteDefaults.TargetMixVolume);
                }
            }

            // Shared defaults are applied group by group; a group the step type does not list
            // comes back null and is skipped.
            if (DefaultValueProvider.StepDefaults != null)
            {
                var defaults = DefaultValueProvider.StepDefaults;
                //Pipetting
                var valueGroup = GetValueGroup(StepAttributeGroupTypes.Pipetting);
                if (valueGroup != null)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.LastDispenseType, defaults.LastDispenseType);
                    valueGroup.SetValue(StepAttributeValueTypes.LastAspirationBackTo, defaults.LastAspirationBackTo);
                    valueGroup.SetValue(StepAttributeValueTypes.VolumeConfigType, defaults.VolumeConfigType);
                    valueGroup.SetValue(StepAttributeValueTypes.DispenseType, defaults.DispenseType);

                    // Speeds and delays take range defaults through their value item rather than
                    // SetValue; the item is used without a null check, so these value types must
                    // be available in the Pipetting group.
                    valueGroup.GetValueItem(StepAttributeValueTypes.AspirationSpeed).ApplyRangeDefaultValues(defaults.AspirationSpeed);
                    valueGroup.GetValueItem(StepAttributeValueTypes.DispenseSpeed).ApplyRangeDefaultValues(defaults.DispenseSpeed);

                    valueGroup.GetValueItem(StepAttributeValueTypes.AspirationDelay).ApplyRangeDefaultValues(defaults.AspirationDelay);
                    valueGroup.GetValueItem(StepAttributeValueTypes.DispenseDelay).ApplyRangeDefaultValues(defaults.DispenseDelay);


                }

                //Tips
                valueGroup = GetValueGroup(StepAttributeGroupTypes.Tips);
                if (valueGroup != null)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.PreWetting, defaults.PreWetting);
                    // Uses the tip-change entry whose StepType equals this step's numeric type,
                    // otherwise the first entry; e.g. with entries for types 2 and 5 and a step of
                    // type 3, the entry for type 2 is used.
                    valueGroup.SetValue(StepAttributeValueTypes.TipChange, (defaults.TipChange.FirstOrDefault(v => v.StepType == (int)Type) ?? defaults.TipChange.FirstOrDefault()).Value);

                }

                //SourceMix
                valueGroup = GetValueGroup(StepAttributeGroupTypes.SourceMix);
                if (valueGroup != null)
                {
                    valueGroup.SetValue(StepAttributeValueTypes.MixActive, defaults.MixActive);
                    valueGroup.GetValueItem(StepAttributeValueTypes.MixSpeed).ApplyRangeDefaultValues(defaults.MixSpeed);
                    valueGroup.GetValueItem(StepAttributeValueTypes.MixCycles).ApplyRangeDefaultValues(defaults.MixCycles);
                }

                //TargetMix
                valueGroup = GetValueGroup(StepAttributeGroupTypes.TargetMix);
                if (valueGroup != null)
                {

                    // Target mix gets the same MixActive, speed and cycle defaults as source mix.
                    valueGroup.SetValue(StepAttributeValueTypes.MixActive, defaults.MixActive);
                    valueGroup.GetValueItem(StepAttributeValueTypes.MixSpeed).ApplyRangeDefaultValues(defaults.MixSpeed);
                    valueGroup.GetValueItem(StepAttributeValueTypes.MixCycles).ApplyRangeDefaultValues(defaults.MixCycles);

                }

                //Tip Touch Target
                valueGroup = GetValueGroup(StepAttributeGroupTypes.TipTouchTarget);
                if (valueGroup != null)
                {

                    valueGroup.SetValue(StepAttributeValueTypes.TipTouchActive, defaults.TipTouchActive);
                    valueGroup.SetValue(StepAttributeValueTypes.TipTouchType, defaults.TipTouchType);
                }

                valueGroup = GetValueGroup(StepAttributeGroupTypes.Various);
                if(valueGroup != null)
                {
                    // The single speed default is applied to all three axes X, Y and Z.
                    valueGroup.GetValueItem(StepAttributeValueTypes.SpeedX).ApplyRangeDefaultValues(defaults.Speed);
                    valueGroup.GetValueItem(StepAttributeValueTypes.SpeedY).ApplyRangeDefaultValues(defaults.Speed);
                    valueGroup.GetValueItem(StepAttributeValueTypes.SpeedZ).ApplyRangeDefaultValues(defaults.Speed);
                }
            }

            //if is Mix or Dilute, mixing should be activated
            if(Type == StepTypes.Mix || Type == StepTypes.Dilute)
            {
                // Runs after the shared defaults, so a Mix or Dilute step ends with target mixing
                // on even when defaults.MixActive is false.
                var valueGroup = GetValueGroup(StepAttributeGroupTypes.TargetMix);
                if (valueGroup != null)
                {

                    valueGroup.SetValue(StepAttributeValueTypes.MixActive, true);
                }
            }

            //Enable and Update Validation if necessary
            EnableValidation();
        }

        /// <summary>
        /// Set the Validation field for a given validation type.
        /// </summary>
        /// <param name="validationType">The validation type to set the validation.</param>
        /// <param name="failedRules">The field containing the validation messages.</param>
        public void SetStepValidation(StepAttributeGroupTypes validationType, ICollection failedRules)
        {
            // The indexer adds or replaces the entry for that group type; passing null stores null
            // rather than removing the entry.
            StepValidation[validationType] = failedRules;
            // The dictionary instance stays the same, so the property change is raised explicitly
            // for bindings.
            InvokePropertyChanged(nameof(StepValidation));
            // Raised once per call after the property change, even if the new messages equal the
            // old ones.
            ValidationChanged?.Invoke(this, new EventArgs());
        }

        public void SetRuntimeValue(string key, object value)
        {
            // The indexer adds or overwrites, so a repeated key never throws; a null key throws
            // ArgumentNullException.
            RuntimeValues[key] = value;
            // Changing an entry does not notify on its own, so the property change is raised
            // explicitly.
            InvokePropertyChanged(nameof(RuntimeValues));
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the three events drops all subscriber references, so no handler keeps this
            // step reachable or is called later.
            FormatApplied = null;
            ValidationChanged = null;
            ValidationNeeded = null;
            RuntimeValues.DisposeDictionary();
            // After this and the StepValidation lines both dictionaries are null, so
            // SetRuntimeValue and SetStepValidation must not be called on a disposed step.
            RuntimeValues = null;
            StepValidation.DisposeList();
            StepValidation = null;
            // The groups are disposed; the ValueGroups collection itself is kept.
            ValueGroups.DisposeList();
        }

        /// <summary>
        /// Returns all tabs for the step based on the step type.
        /// </summary>
        /// <returns>The list of tabs for the corresponding step.</returns>
        public ObservableCollection<StepAttributeGroupTypes> GetStepTabs()
        {
            // Each list is in display order and types not handled get an empty list; GetValueGroup
            // calls here can add a listed group and mark the step unsaved.
            switch (this.Type)
            {
                case StepTypes.RepeatDispense:
                    var result = new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Target,
                        StepAttributeGroupTypes.Volume,
                        StepAttributeGroupTypes.PipettingSpeeds,
                        StepAttributeGroupTypes.Aspiration,
                        StepAttributeGroupTypes.Dispense ,
                        StepAttributeGroupTypes.Tips,
                        StepAttributeGroupTypes.SourceMix,

                    };
                    var pipetteGroup = this.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                    // RepeatDispense example: DispenseType true and LastDispenseVolume 0 gives 10
                    // tabs with TargetMix after SourceMix; LastDispenseVolume 5 or DispenseType
                    // false gives 9. Without a Pipetting group both tests fail, since null
                    // compared with true or with <= 0 is false.
                    if(pipetteGroup?.GetValue<bool>(StepAttributeValueTypes.DispenseType) == true &&
                        pipetteGroup?.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume) <= 0)
                            result.Add(StepAttributeGroupTypes.TargetMix);
                    result.AddRange(new[]
                    {
                        StepAttributeGroupTypes.TipTouchTarget,
                        StepAttributeGroupTypes.Various
                    });
                    
                    return result;
                case StepTypes.Transfer:
                    return new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Target,
                        StepAttributeGroupTypes.Volume,
                        StepAttributeGroupTypes.PipettingSpeeds,
                        StepAttributeGroupTypes.Aspiration,
                        StepAttributeGroupTypes.Dispense ,
                        StepAttributeGroupTypes.Tips,
                        StepAttributeGroupTypes.SourceMix,
                        StepAttributeGroupTypes.TargetMix,
                        StepAttributeGroupTypes.TipTouchTarget,
                        StepAttributeGroupTypes.Various
                    
                    };
                case StepTypes.MultiAspirate:
                    var resultMultiAspirate = new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Target,
                        StepAttributeGroupTypes.Volume,
                        StepAttributeGroupTypes.PipettingSpeeds,
                        StepAttributeGroupTypes.Aspiration,
                        StepAttributeGroupTypes.Dispense ,
                        StepAttributeGroupTypes.Tips
                    };
                    // MultiAspirate gets SourceMix before TargetMix only when DispenseType is
                    // true, giving 10 tabs instead of 9.
                    if(this.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<bool>(StepAttributeValueTypes.DispenseType) == true)
                            resultMultiAspirate.Add(StepAttributeGroupTypes.SourceMix);
                    resultMultiAspirate.AddRange(new[]
                    {
                        StepAttributeGroupTypes.TargetMix,
                        StepAttributeGroupTypes.TipTouchTarget,
                        StepAttributeGroupTypes.Various
                    });
                    return resultMultiAspirate;
                
                case StepTypes.Dilute:
                    // Dilute starts with Waste instead of Target.
                    var dilutStep = new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Waste,
                        StepAttributeGroupTypes.Volume,
                        StepAttributeGroupTypes.PipettingSpeeds,
                        StepAttributeGroupTypes.Aspiration,
                        StepAttributeGroupTypes.Dispense ,
                        StepAttributeGroupTypes.Tips,
                        StepAttributeGroupTypes.SourceMix,
                        StepAttributeGroupTypes.TargetMix,
                    };
                    var tipChange = this.GetValueGroup(StepAttributeGroupTypes.Tips)?.GetValue<string>(StepAttributeValueTypes.TipChange);
                    // TipTouchTarget is added only when TipChange equals this mode text and the
                    // TargetMix BlowOut value is false, giving 10 tabs instead of 9; a missing
                    // TargetMix group compares null with false and adds nothing.
                    if(tipChange == "TipChange_ModeA")
                    {
                        if(this.GetValueGroup(StepAttributeGroupTypes.TargetMix)?.GetValue<bool>(StepAttributeValueTypes.BlowOut) == false)
                            dilutStep.Add(StepAttributeGroupTypes.TipTouchTarget);
                    }
                    dilutStep.AddRange(new[]
                    {
                        StepAttributeGroupTypes.Various
                    });
                    return dilutStep;
                case StepTypes.Mix:
                    // Mix shows Source instead of Target and has no volume, speed, aspiration or
                    // dispense tabs.
                    return new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Source ,
                        StepAttributeGroupTypes.Tips,
                        StepAttributeGroupTypes.TargetMix,
                        StepAttributeGroupTypes.TipTouchTarget,
                        StepAttributeGroupTypes.Various
                    };
                case StepTypes.ManualFilling:
                // Both manual filling types share the single ManualVolume tab.
                case StepTypes.ManualFilling_First:
                    return new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.ManualVolume
                        
                    };
                case StepTypes.Message:
                    return new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Message

                    };
                case StepTypes.Delay:
                    return new ObservableCollection<StepAttributeGroupTypes>()
                    {
                        StepAttributeGroupTypes.Delay

                    };

                default:
                    return new ObservableCollection<StepAttributeGroupTypes>();


            }
        }
        #endregion Public Methods



    }
}
