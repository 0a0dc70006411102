/*
 * Holds one program's configuration: pipette, tip, deck, an ordered list of steps, global
 * parameters and a per-well record of filling state. It loads from and saves to files or streams,
 * with version checks and data migration on load. Edits made through the step and labware methods
 * keep the filling state current, raise ValidationNeeded, mark the config unsaved and set
 * ResetSimulation. Change tracking, validation and status overrides are passed on to every step,
 * and ResetChangeTracker also re-arms the one-new-Guid-per-save rule in ChangeUniqueIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ASSIST_Plus.Library.FillingState;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using System.Runtime.CompilerServices;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Library.ConfigMigration;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.Enums;

namespace ASSIST_Plus.Library
{
    /// <summary>
    /// Overrides the ConfigBase change-tracking, validation and sync members so they also cover the
    /// steps, and for unsaved changes the deck.
    /// </summary>
    public class AssistConfig : ASSIST_Plus.Logic.BuisnessObjects.ConfigBase
    {
        /// <summary>
        /// File-format version: on load, a higher value is refused and a lower one is reported as
        /// needing migration.
        /// </summary>
        public const uint CURRENT_VERSION = 1;
        /// <summary>
        /// Data version: on load, a lower value is migrated in place by
        /// AssistConfigMigration.MigrateData.
        /// </summary>
        public const int CURRENT_DATAVERSION = 2;

        /// <summary>
        /// Every path-based save forces this extension onto the target file name.
        /// </summary>
        public const string ASSIST_CONFIG_EXTENSION = ".iaa";
        /// <summary>
        /// Fallback name used by DisplayFileName and by SaveConfigAsTemp when there is no FilePath
        /// or no Filename.
        /// </summary>
        public const string DEFAULT_FILE_NAME = "VIALABprogram1";

        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate, so subscribers stay
        /// out of binary serialization; Dispose clears them.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ValidationNeeded;

        /// <summary>
        /// Set by ChangeUniqueIdentifier and cleared only in ResetChangeTracker, so at most one new
        /// Guid is issued between tracker resets; a failed save leaves it set, and a retry keeps
        /// the same Guid.
        /// </summary>
        private bool _idChanged;

        #region properties
        private Guid _uniqueIdentifier;
        /// <summary>
        /// Written as an XML attribute; it is replaced when a config with unsaved changes is saved
        /// to a path, so it identifies a saved revision rather than the program as a whole.
        /// </summary>
        [XmlAttribute]
        public Guid UniqueIdentifier
        {
            get => _uniqueIdentifier;
            set
            {
                if (EqualityComparer<Guid>.Default.Equals(_uniqueIdentifier, value)) return;
                _uniqueIdentifier = value;
                OnPropertyChanged(nameof(UniqueIdentifier));
            }
        }

        /// <summary>
        /// XML bridge for ConfigVersion under the attribute name "Version"; text that does not
        /// parse as a ushort (e.g. "abc" or "70000") leaves ConfigVersion unchanged but still
        /// raises PropertyChanged.
        /// </summary>
        [XmlAttribute("Version")]
        public string ConfigVersionText
        {
            get => ConfigVersion.ToString();
            set
            {
                if (string.Equals(ConfigVersionText, value, System.StringComparison.Ordinal)) return;
                if (ushort.TryParse(value, out var c)) ConfigVersion = c;
                OnPropertyChanged();
            }
        }

        private int _dataVersion;
        /// <summary>
        /// Public read/write and not ignored, so XmlSerializer writes it as an element; LoadConfig
        /// compares it with CURRENT_DATAVERSION.
        /// </summary>
        public int DataVersion
        {
            get => _dataVersion;
            set
            {
                if (_dataVersion == value) return;
                _dataVersion = value;
                OnPropertyChanged(nameof(DataVersion));
            }
        }

        [XmlIgnore]
        public string _validCharacters;
        [XmlIgnore]
        public string ValidCharacters
        {
            // Blank names, and names holding any character outside the allowed set, give the
            // localized warning; e.g. "Mix 1" has 5 characters and 5 matches, so empty is
            // returned, while "Mix#1" has 5 characters and 4 matches, so the warning is returned.
            get
            {
                if (string.IsNullOrWhiteSpace(DisplayNameOnPipette) ||
                    RegExChecker(DisplayNameOnPipette) < DisplayNameOnPipette.Length)
                {
                    return _validCharacters = Library.GetLocalizedString("Informatin_WrongCharacters");
                }

                return _validCharacters = string.Empty;
            }
            // Because the getter writes the field on every read, the field is non-null after the
            // first read; before that read the incoming value is dropped without notification.
            set
            {
                if (string.Equals(_validCharacters, value, System.StringComparison.Ordinal)) return;
                if (_validCharacters != null && _validCharacters != value)
                {
                    _validCharacters = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _displayNameOnPipette;

        [XmlElement]
        public string DisplayNameOnPipette
        {
            get => _displayNameOnPipette;
            set
            {
                if (string.Equals(_displayNameOnPipette, value, System.StringComparison.Ordinal)) return;
                _displayNameOnPipette = value;
                // Notifying ValidCharacters makes bound views re-run its getter, so the warning
                // follows each name change.
                OnPropertyChanged(nameof(ValidCharacters));
                OnPropertyChanged();
            }
        }

        private string _description;
        [XmlElement]
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, System.StringComparison.Ordinal)) return;
                _description = value;
                // DescriptionLength has no setter of its own, so it is notified here whenever the
                // text changes.
                OnPropertyChanged(nameof(DescriptionLength));
                OnPropertyChanged();
            }
        }

        public int DescriptionLength 
        {
            // A null description counts as length 0.
            get => Description?.Length ?? 0;
        }

        private Pipette _pipette;
        /// <summary>
        /// Replaced through InsertLabwareItem, which stores a clone and disposes the previous
        /// instance; LoadConfig clears it when it allows no tips.
        /// </summary>
        public Pipette Pipette
        {
            get => _pipette;
            set
            {
                if (Equals(_pipette, value)) return;
                _pipette = value;
                OnPropertyChanged();
            }
        }

        private Tip _tip;
        public Tip Tip
        {
            get => _tip;
            set
            {
                if (Equals(_tip, value)) return;
                _tip = value;
                OnPropertyChanged();
            }
        }

        private Deck _deck;
        /// <summary>
        /// Its own unsaved changes count toward UnsavedChanges, unlike those of Pipette and Tip.
        /// </summary>
        public Deck Deck
        {
            get => _deck;
            set
            {
                if (Equals(_deck, value)) return;
                _deck = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty collection, so the loops over it work on a new config; the private
        /// setter is used only by Dispose, which sets it to null. The index order is the one
        /// InsertStep and MoveStep work with.
        /// </summary>
        private ObservableCollection<Step> _steps = new ObservableCollection<Step>();
        public ObservableCollection<Step> Steps
        {
            get => _steps;
            private set
            {
                if (Equals(_steps, value)) return;
                _steps = value;
                OnPropertyChanged();
            }
        }

        private StepAttributeGroup _globalParameters;
        /// <summary>
        /// CreateConfig fills this with a group of type Global.
        /// </summary>
        public StepAttributeGroup GlobalParameters
        {
            get => _globalParameters;
            set
            {
                if (Equals(_globalParameters, value)) return;
                _globalParameters = value;
                OnPropertyChanged();
            }
        }

        //Describes the filling state for all the wells. This is updated after each step. This makes it easier to retrieve the current
        //filling state for a well
        [XmlIgnore]
        private Dictionary<Section, Well[,]> _fillingStateInformation;
        [XmlIgnore]
        public Dictionary<Section, Well[,]> FillingStateInformation
        {
            get => _fillingStateInformation;
            set
            {
                if (Equals(_fillingStateInformation, value)) return;
                _fillingStateInformation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null on a new or cloned config; set by LoadConfig, by a successful path save, and to an
        /// empty item by the stream load.
        /// </summary>
        private ConfigFileItem _filePath;

        [XmlIgnore]
        public ConfigFileItem FilePath
        {
            get => _filePath;
            private set
            {
                if (Equals(_filePath, value)) return;
                _filePath = value;
                // DisplayFileName is derived from this, so it is notified as well.
                OnPropertyChanged(nameof(DisplayFileName));
                OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public string DisplayFileName => FilePath?.Filename ?? DEFAULT_FILE_NAME;

        /// <summary>
        /// Starts at today's date with no time; each path save overwrites it with the full current
        /// time before writing.
        /// </summary>
        private DateTime _changedDate = DateTime.Now.Date;
        public DateTime ChangedDate
        {
            get => _changedDate;
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_changedDate, value)) return;
                _changedDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true by every labware insert and step edit shown; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _resetSimulation;

        /// <summary>
        /// Should be set to true if the plate model must be recreated,
        /// because e.g. a chip has been removed
        /// </summary>
        [XmlIgnore]
        public bool ResetSimulation
        {
            get => _resetSimulation;
            set
            {
                if (_resetSimulation == value) return;
                _resetSimulation = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Properties are set before ResetChangeTracker, so the setup does not count as an unsaved
        /// change. ChangeUniqueIdentifier sets _idChanged, and the reset clears it again, so the
        /// first save after an edit issues another new Guid.
        /// </summary>
        public static AssistConfig CreateConfig()
        {
            AssistConfig ret = new AssistConfig()
            {
                ConfigVersion = CURRENT_VERSION,
                DataVersion = CURRENT_DATAVERSION
            };

            ret.ChangeUniqueIdentifier();

            ret.GlobalParameters = StepAttributeGroup.CreateStepValueGroup(StepAttributeGroupTypes.Global, false);

            ret.DisplayNameOnPipette = string.Empty;

            ret.ResetChangeTracker();
            ret.CurrentStatus = Logic.Enums.ChangeStatus.New;

            return ret;
        }

        /// <summary>
        /// FilePath is set before the version checks, so a refused or to-be-migrated config still
        /// knows its file. Both of those early returns skip ResetChangeTracker. Data migration runs
        /// after the reset, and any migration result other than Success is reported as Failed.
        /// </summary>
        public static LoadConfigResult LoadConfig(ConfigFileItem file, out AssistConfig config)
        {
            if (FileHelper.ReadConfig(file.FullPath, out config))
            {
                config.FilePath = file;

                //if the version of the config file is a later one than the current version, it cannot be loaded
                if (config.ConfigVersion > CURRENT_VERSION)
                {
                    return LoadConfigResult.VersionIncompatible;
                }

                if (config.ConfigVersion < CURRENT_VERSION)
                {
                    return LoadConfigResult.VersionNeedsToBeMigrated;
                }

                config.ResetChangeTracker();

                if (config.DataVersion < CURRENT_DATAVERSION)
                {
                    LoadConfigResult result = AssistConfigMigration.MigrateData(config);

                    if (result != LoadConfigResult.Success)
                    {
                        return LoadConfigResult.Failed;
                    }
                }

                // A null pipette, or one with zero valid tip IDs, gives 0, so both Pipette and Tip
                // are cleared; Tip is cleared even when Pipette was already null.
                if ((config.Pipette?.ValidTipIDs.Count ?? 0) == 0)
                {
                    config.Pipette = null;
                    config.Tip = null;
                }

                return LoadConfigResult.Success;
            }

            return LoadConfigResult.Failed;
        }

        /// <summary>
        /// Unlike the file overload, there is no version check, migration or tracker reset here,
        /// and FilePath becomes an empty item rather than staying null.
        /// </summary>
        public static bool LoadConfig(Stream stream, out AssistConfig config)
        {
            if (FileHelper.ReadConfig(stream, out config))
            {
                config.FilePath = new ConfigFileItem();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Counts characters in the allowed class: ASCII letters, digits, underscore, µ, whitespace
        /// and hyphen. Each match is a single character, so the count equals the number of allowed
        /// characters in value.
        /// </summary>
        private int RegExChecker(string value)
        {
            Regex rx = new Regex("[a-zA-Z0-9_µ\\s-]", RegexOptions.Compiled);
            MatchCollection match = rx.Matches(value);
            return match.Count;
        }

        /// <summary>
        /// Runs on the thread pool. The identifier and ChangedDate are updated before writing, so
        /// both end up in the file. After a failed write these changes stay on the object while
        /// FilePath and the tracker are left as they were.
        /// </summary>
        public static async Task<bool> SaveConfig(AssistConfig config, string filePath)
        {
            return await Task.Run(() =>
            {
                if (config.UnsavedChanges())
                    config.ChangeUniqueIdentifier();

                config.ChangedDate = DateTime.Now;

                //Set correct file extension
                if (Path.GetExtension(filePath) != ASSIST_CONFIG_EXTENSION)
                {
                    filePath = Path.ChangeExtension(filePath, ASSIST_CONFIG_EXTENSION);
                }

                if (FileHelper.WriteConfig(config, filePath))
                {
                    // FilePath takes the path actually written, which may differ from the one
                    // passed in because of the extension change.
                    config.FilePath = new ConfigFileItem(filePath);
                    config.ResetChangeTracker();
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Writes the config as it is: no new Guid, date, FilePath or tracker change.
        /// </summary>
        public static async Task<bool> SaveConfig(AssistConfig config, Stream stream)
        {
            return await Task.Run(() =>
            {
                return FileHelper.WriteConfig(config, stream);
            });
        }
        
        /// <summary>
        /// Save a temporary config, e.g. for transfering the file to a device
        /// </summary>
        public static string SaveConfigAsTemp(AssistConfig config, string filePath = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                var tempFolderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Temp",
                    System.Reflection.Assembly.GetEntryAssembly().GetName().Name);

                filePath = Path.Combine(tempFolderPath,  (config.FilePath?.Filename ?? DEFAULT_FILE_NAME) + ASSIST_CONFIG_EXTENSION);
            }

            //Delete if file already exists
            if (File.Exists(filePath))
                File.Delete(filePath);

            //Set correct file extension
            if (Path.GetExtension(filePath) != ASSIST_CONFIG_EXTENSION)
            {
                filePath = Path.ChangeExtension(filePath, ASSIST_CONFIG_EXTENSION);
            }

            // The config's FilePath, identifier and change tracker are not touched, so a temporary
            // copy does not count as a save.
            if (FileHelper.WriteConfig(config, filePath))
            {
                return filePath;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Needs a FilePath: a config from CreateConfig or Clone has none, so it must first be
        /// saved through the path overload.
        /// </summary>
        public static async Task<bool> SaveConfig(AssistConfig config)
        {
            return await SaveConfig(config, config.FilePath.FullPath);
        }

        public static AssistConfig Clone(AssistConfig config)
        {
            // FilePath and the tracker are cleared on the copy; the passed config keeps both.
            config = config.Clone();
            config.FilePath = null;
            // The reset also clears _idChanged on the copy, so its first save after an edit gets a
            // Guid of its own.
            config.ResetChangeTracker();
            //Set current status so that when previewing a step of a cloned config behaves exactly the same as before
            config.CurrentStatus = Logic.Enums.ChangeStatus.New;

            return config;
        }

        /// <summary>
        /// This override and the four after it call the base member and then repeat the call on
        /// every step; Deck, Pipette and Tip are not included.
        /// </summary>
        public override void EnableChangeTracker()
        {
            base.EnableChangeTracker();

            foreach (var step in Steps)
            {
                step.EnableChangeTracker();
            }
        }

        public override void DisableChangeTracker()
        {
            base.DisableChangeTracker();

            foreach (var step in Steps)
            {
                step.DisableChangeTracker();
            }
        }

        public override void EnableValidation()
        {
            base.EnableValidation();

            foreach (var step in Steps)
            {
                step.EnableValidation();
            }
        }

        public override void DisableValidation()
        {
            base.DisableValidation();

            foreach (var step in Steps)
            {
                step.DisableValidation();
            }
        }

        public override void OverrideCurrentStatus(Logic.Enums.ChangeStatus newStatus)
        {
            base.OverrideCurrentStatus(newStatus);

            foreach (var step in Steps)
            {
                step.OverrideCurrentStatus(newStatus);
            }
        }

        /// <summary>
        /// Does nothing when a new Guid was already issued since the last ResetChangeTracker; e.g.
        /// two saves that both fail keep the first new Guid.
        /// </summary>
        public void ChangeUniqueIdentifier()
        {
            if (!_idChanged)
            {
                UniqueIdentifier = Guid.NewGuid();
                _idChanged = true;
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// False as soon as the base or any step refuses; with no steps the base result decides.
        /// </summary>
        public override bool CanSync()
        {
            if (!base.CanSync())
                return false;

            foreach (var step in Steps)
            {
                if (!step.CanSync())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the base, then the deck, then each step, and stops at the first one with changes;
        /// Pipette and Tip changes are not checked here.
        /// </summary>
        public override bool UnsavedChanges()
        {
            if (base.UnsavedChanges())
                return true;

            if (Deck?.UnsavedChanges() ?? false)
                return true;

            //Check if any step has an unsaved change
            if (!Steps.IsNullOrEmpty())
            {
                foreach (var step in Steps)
                {
                    if (step.UnsavedChanges())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Children are reset before the base and _idChanged is cleared, so the next save with
        /// changes issues a fresh identifier.
        /// </summary>
        public override void ResetChangeTracker()
        {
            Pipette?.ResetChangeTracker();
            Deck?.ResetChangeTracker();
            Tip?.ResetChangeTracker();

            if (!Steps.IsNullOrEmpty())
                Steps.ForEach(s => s.ResetChangeTracker());

            _idChanged = false;
            base.ResetChangeTracker();
        }
        #endregion

        #region buisness methods
        /// <summary>
        /// Stores a clone, so the caller's object is not shared, and disposes the item it replaces.
        /// For any other component type only ResetSimulation is set.
        /// </summary>
        public void InsertLabwareItem(Labware.ILabwareComponent item)
        {
            //Reset simulation, so that for each new deck a new simulation will be created.
            ResetSimulation = true;

            switch (item)
            {
                case Pipette pipette:
                    Pipette?.DisposeIfNotNull();
                    Pipette = pipette.Clone();
                    break;
                case Tip newTip:
                    Tip?.DisposeIfNotNull();
                    Tip = newTip.Clone();
                    break;
                case Deck newDeck:
                    Deck?.DisposeIfNotNull();
                    Deck = newDeck.Clone();
                    break;
            }
        }

        /// <summary>
        /// Marks the program changed after labware on the deck was placed, replaced, switched or removed.
        /// </summary>
        public void SetDeckContentChanged()
        {
            SetUnsavedChanges();
        }

        /// <summary>
        /// The step is in Steps before its filling state is built; listeners are then told to
        /// re-validate, and the config is marked changed.
        /// </summary>
        public void AddStep(Step step)
        {
            Steps.Add(step);

            //Add filling state
            FillingStateHelper.AddOrResetFillingState(this, step);

            ValidationNeeded?.Invoke(this, new EventArgs());
            
            SetUnsavedChanges();
            ResetSimulation = true;
        }

        public void InsertStep(Step step, int index)
        {
            // ObservableCollection.Insert accepts indexes from 0 to Count and throws
            // ArgumentOutOfRangeException outside that range.
            Steps.Insert(index, step);

            //Add filling state
            FillingStateHelper.AddOrResetFillingState(this, step);

            ValidationNeeded?.Invoke(this, new EventArgs());

            SetUnsavedChanges();
            //Simulation must be recreated since it will be no longer valid
            ResetSimulation = true;
        }

        /// <summary>
        /// Steps are removed without being disposed, and ValidationNeeded is not raised; each
        /// section that has content loses its well selections and per-well filling state.
        /// </summary>
        public void ClearSteps()
        {
            Steps.Clear();

            FillingStateInformation = null;

            // Comparing with false also skips the loop when Deck is null, because the
            // null-conditional result is then null.
            if (Deck?.Sections.IsNullOrEmpty() == false)
            {
                foreach (var section in Deck.Sections.Where(i => i.Content != null))
                {
                    //Clear selection and preselection
                    if (section.SectionContent != null)
                    {
                        if (section.SectionContent.SelectedWells?.Any() == true)
                            section.SectionContent.SelectedWells.Clear();

                        if (section.SectionContent.PrevStepSelectedWells?.Any() == true)
                            section.SectionContent.PrevStepSelectedWells.Clear();

                        if (section.Content?.Wells?.WellInformations?.IsNullOrEmpty() == false)
                        {
                            foreach (var well in section.Content?.Wells?.WellInformations)
                            {
                                well.FillingStateList?.Clear();
                                well.ResetState(false);
                            }
                        }
                    }
                }
            }

            SetUnsavedChanges();
            ResetSimulation = true;
        }

        /// <summary>
        /// The step is not disposed. Its entries are removed from every well of every section, and
        /// null or empty entries are skipped.
        /// </summary>
        public void RemoveStep(Step step)
        {
            //Remove step from collection
            if (!Steps.IsNullOrEmpty())
                Steps.Remove(step);

            //Remove filling state of the associated step
            if (!FillingStateInformation.IsNullOrEmpty())
            {
                foreach (var deckSectionEntry in FillingStateInformation)
                {
                    if (deckSectionEntry.Value != null)
                    {
                        for (int i = 0; i < deckSectionEntry.Value.GetLength(0); i++)
                        {
                            for (int j = 0; j < deckSectionEntry.Value.GetLength(1); j++)
                            {
                                //Remove the filling state of the removed step
                                if (!deckSectionEntry.Value[i, j].FillingStateList.IsNullOrEmpty())
                                    deckSectionEntry.Value[i, j].FillingStateList.Remove(step);
                            }
                        }
                    }
                }
            }

            //Trigger validation of each step, because removing the step might make an other step valid
            ValidationNeeded?.Invoke(this, new EventArgs());

            SetUnsavedChanges();
            ResetSimulation = true;
        }

        /// <summary>
        /// The step's old filling-state entries are removed first and rebuilt after the move.
        /// Steps.Move works only by index, so oldIndex must be the step's current position.
        /// </summary>
        public void MoveStep(Step step, int oldIndex, int newIndex)
        {
            //Remove filling state of the associated step
            if (!FillingStateInformation.IsNullOrEmpty())
            {
                foreach (var deckSectionEntry in FillingStateInformation)
                {
                    if (deckSectionEntry.Value != null)
                    {
                        for (int i = 0; i < deckSectionEntry.Value.GetLength(0); i++)
                        {
                            for (int j = 0; j < deckSectionEntry.Value.GetLength(1); j++)
                            {
                                //Remove the filling state of the moved step
                                if (!deckSectionEntry.Value[i, j].FillingStateList.IsNullOrEmpty())
                                    deckSectionEntry.Value[i, j].FillingStateList.Remove(step);
                            }
                        }
                    }
                }
            }

            //Move step within collection
            if (!Steps.IsNullOrEmpty())
                Steps.Move(oldIndex, newIndex);

            //Add filling state
            FillingStateHelper.AddOrResetFillingState(this, step);

            //Trigger validation of each step, because the changed position  might make an other step valid
            ValidationNeeded?.Invoke(this, new EventArgs());

            SetUnsavedChanges();
            ResetSimulation = true;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Base first, then subscribers are dropped and the owned labware and steps are disposed.
        /// Steps ends up null, so the instance must not be used after this.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            
            ValidationNeeded = null;

            Pipette?.DisposeIfNotNull();
            Pipette = null;
            Tip?.DisposeIfNotNull();
            Tip = null;
            Deck?.DisposeIfNotNull();
            Deck = null;

            //Cleanup steps
            Steps.DisposeList();
            Steps = null;
        }
        #endregion
    }
    /// <summary>
    /// Carries only a deck, as a plain auto-property without change notification.
    /// </summary>
    public class AssistConfigTemplate
    {
        public Deck Deck { get; set; }
    }
}
