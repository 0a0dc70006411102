/*
 * Models one labware item (plate, reservoir or tubeholder) as an XML-serializable configuration
 * object on top of ConfigBase. Its setters skip unchanged values and otherwise raise change
 * notifications, and a change to Name or Manufacturer also notifies the derived UniqueName.
 * NameOriginally keeps the saved name: it is set by the first name assignment, by
 * ResetChangeTracker, and by the placeholder for new items and copies. LoadItem reads a file,
 * marks it unchanged and then checks or migrates its version. Equality and hashing use the text
 * fields and ignore ID and the flags.
 */
namespace ASSIST_Plus.Library.Labware
{
    #region - Using Statements -

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using ASSIST_Plus.Data;
    using ASSIST_Plus.Library.ConfigMigration;
    using ASSIST_Plus.Library.Labware.Plate;
    using ASSIST_Plus.Library.Labware.Reservoir;
    using ASSIST_Plus.Library.Labware.Tubeholder;
    using ASSIST_Plus.Logic.BuisnessObjects;
    using ASSIST_Plus.Logic.Enums;
    using ASSIST_Plus.Utility;
    using ASSIST_Plus.Utility.Enums;

    #endregion

    /// <summary>
    /// Represents a labware within a welllayout.
    /// </summary>
    [XmlInclude(typeof(Tubeholder.Tubeholder))]
    [XmlInclude(typeof(Reservoir.Reservoir))]
    [XmlInclude(typeof(Plate.Plate))]
    [DebuggerDisplay("Name: {UniqueName}")]
    public class LabwareBase : ConfigBase,  ILabwareComponent
    {
        /// <summary>
        /// Specifies the current Version of the configfiles.
        /// </summary>
        public const int CURRENT_VERSION = 1;
        /// <summary>
        /// Placeholder put into NameOriginally for copies and for items whose status becomes New,
        /// so they have no saved name to fall back to.
        /// </summary>
        public const string NEW_COMPONENT_NAME = "<New Component>";

        private string _name = null, _description = string.Empty;
        private int _dataVersion = 0;
        string _manufacturer = null, _partNr = null;
        private bool _isFavorite;
        private bool _IsIxveren;
        private bool _isValid = true;

        /// <summary>
        /// Each constructed instance gets its own Guid, which is not written to XML and plays no
        /// part in Equals or GetHashCode.
        /// </summary>
        [XmlIgnore]
        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public LabwareBase()
        {

        }

        /// <summary>
        /// Written as the "Version" XML attribute and parsed back as a ushort. For example, "2"
        /// sets ConfigVersion to 2, while "abc" or "70000" leaves it unchanged but still raises the
        /// notification.
        /// </summary>
        [XmlAttribute("Version")]
        public string ConfigVersionText
        {
            get { return this.ConfigVersion.ToString(); }
            set
            {
                // Comparing against the current text skips both parsing and notification when the
                // same version is assigned again.
                if (string.Equals(ConfigVersionText, value, StringComparison.Ordinal)) return;
                ushort temp;
                if (ushort.TryParse(value, out temp)) this.ConfigVersion = temp;
                this.OnPropertyChanged(nameof(ConfigVersionText));
            }
        }

        /// <summary>
        /// Gets or sets the DataVersion.
        /// </summary>
        public int DataVersion
        {
            get { return _dataVersion; }
            set
            {
                if (_dataVersion == value) return;

                _dataVersion = value;
                OnPropertyChanged(nameof(DataVersion));
            }
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // UniqueName is notified along with Name because it is built from Name. If the
                // first value assigned is null, NameOriginally stays null until a later non-null
                // name arrives.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(UniqueName));
                    OnPropertyChanged(nameof(Name));

                    /* Raise this only if the name are set self, instead of set by something
                     * like reset
                     */
                    if (NameOriginally == null)
                    {
                        NameOriginally = value;
                    }
                }
            }
        }

        /// <summary>
        /// Example: Manufacturer "M1" and Name "P96" give "M1 P96". A null Manufacturer gives "
        /// P96", because concatenation treats null as empty.
        /// </summary>
        [XmlIgnore]
        public virtual string UniqueName => Manufacturer + " " + Name;

        [XmlIgnore]
        public string NameOriginally { get; private set; } = null;

        public static bool operator !=(LabwareBase a, LabwareBase b)
        {
            return !(a == b);
        }

        /// <summary>
        /// ReferenceEquals is used instead of == inside this operator, since == would call this
        /// operator again. Two nulls compare equal, one null compares unequal, and otherwise the
        /// field-by-field Equals decides.
        /// </summary>
        public static bool operator ==(LabwareBase a, LabwareBase b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Gets or sets the Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                // Ordinal comparison treats two nulls as equal, so assigning null over null raises
                // nothing.
                if (string.Equals(_manufacturer, value, StringComparison.Ordinal))
                    return;
                _manufacturer = value;
                OnPropertyChanged(nameof(UniqueName));
                OnPropertyChanged(nameof(Manufacturer));
            }
        }

        /// <summary>
        /// Gets or sets the PartNr
        /// </summary>
        public string PartNumber
        {
            get { return _partNr; }
            set
            {
                if (string.Equals(_partNr, value, StringComparison.Ordinal))
                    return;
                _partNr = value;
                OnPropertyChanged(nameof(PartNumber));
            }
        }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                this.OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// A display flag only; it is not serialized, so it is false after loading.
        /// </summary>
        [XmlIgnore]
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                if (_isFavorite == value) return;

                _isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }

        [XmlIgnore]
        public bool IsIxveren
        {
            get { return _IsIxveren; }
            set
            {
                if (_IsIxveren == value) return;

                _IsIxveren = value;
                OnPropertyChanged(nameof(IsIxveren));
            }
        }

        [XmlIgnore]
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid == value)  return;

                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// Loads an element by its filepath.
        /// </summary>
        public static bool LoadItem<T>(string filePath, out T config) where T : class, ILabwareComponent
        {
            // ReadXml fills config. Reset runs before the version check, so even an item rejected
            // or migrated starts out as unchanged, with NameOriginally set to the name it was
            // loaded with.
            if (DataAccess.ReadXml(filePath, out config))
            {
                // As read from the file, the item counts as saved.
                (config as LabwareBase)?.ResetChangeTracker();

                // Check version of file
                if (config.ConfigVersion > LabwareBase.CURRENT_VERSION)
                {
                    //Version is too high, so -> Break
                    return false;
                }
                else if (config.ConfigVersion < LabwareBase.CURRENT_VERSION)
                {
                    // With CURRENT_VERSION = 1, a file of version 0 is migrated and the load
                    // succeeds only if Migrate returns Success. A file of version 2 is rejected
                    // above, and a file of version 1 returns true without migration.
                    LoadConfigResult migrationResult = LabwareMigration.Migrate(config);
                    if (migrationResult == LoadConfigResult.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Cloning is left entirely to Extensions.Clone. The caller picks I, which must match what
        /// that clone produces.
        /// </summary>
        public I Clone<I>() where I : class, ILabwareComponent
        {
            return Extensions.Clone<I>(this);
        }

        /// <summary>
        /// Example: a copy of "P96" is named "P96_Copy". NameOriginally is set first, so the Name
        /// setter, seeing it non-null, does not overwrite the placeholder. The copy is marked New
        /// and loses the IsIxveren flag.
        /// </summary>
        public I CreateCopy<I>() where I : LabwareBase
        {
            I component = this.Clone<I>();
            component.NameOriginally = NEW_COMPONENT_NAME;
            component.Name = Name + "_Copy";
            component.IsIxveren = false;
            component.CurrentStatus = ChangeStatus.New;

            return component;
        }

        /// <summary>
        /// Resets the change tracker and sets the current state as the unchanged state.
        /// </summary>
        public override void ResetChangeTracker()
        {
            // The base reset runs first, then the current name becomes the saved name, so later
            // renames can be told apart from it.
            base.ResetChangeTracker();

            this.NameOriginally = Name;
        }

        /// <summary>
        /// Serves as the default hash function.
        /// <returns>A hash code for the current object.</returns>
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing only Name stays consistent with Equals, because equal items must have equal
            // names. A null name hashes to 0.
            return Name?.GetHashCode() ?? 0;
        }
        /// <summary>
        /// Determines whether two LabwareBase objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj is LabwareBase baseItem)
            {
                // String != compares by value, so two separate instances with the same four texts
                // are equal even if their flags or IDs differ.
                if (Name != baseItem.Name)
                    return false;
                if (Description != baseItem.Description)
                    return false;
                if (Manufacturer != baseItem.Manufacturer)
                    return false;
                if (PartNumber != baseItem.PartNumber)
                    return false;

                return true;
            }

            return false;
        }

        #region - Events -

        /// <summary>
        /// The base handler runs first. When CurrentStatus becomes New, the saved name is replaced
        /// by the placeholder, matching what CreateCopy does.
        /// </summary>
        protected override void ConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ConfigPropertyChanged(sender, e);

            if (e.PropertyName == nameof(this.CurrentStatus))
            {
                if (this.CurrentStatus == ChangeStatus.New)
                {
                    this.NameOriginally = NEW_COMPONENT_NAME;
                }
            }
        }

        #endregion

        #region - ILabwareComponent -

        /// <summary>
        /// Explicit interface implementation that forwards to ConfigBase's ConfigVersion, so
        /// LoadItem can read the version through ILabwareComponent.
        /// </summary>
        uint ILabwareComponent.ConfigVersion
        {
            get { return this.ConfigVersion; }
            set { this.ConfigVersion = value; }
        }

        #endregion
    }
}
