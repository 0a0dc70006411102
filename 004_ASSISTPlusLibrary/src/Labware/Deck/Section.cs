/*
 * Models one placement area of a deck: its name, position, size, orientation and highlight state,
 * plus the labware placed in it. Every setter returns early when the value is unchanged and raises
 * a change notification otherwise. Assigning `LabwareContent`, which is what XML round-trips, also
 * sets the read-only `Content` view of the same object. The pixel positions are computed from the
 * raw coordinates on each read. `Dispose` releases the placed labware and the section content and
 * clears both references.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Utility;
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Library.Labware.Deck
{
    /// <summary>
    /// Class Section.
    /// Implements the Buisness Logic for a <see cref="Section"/> of a <see cref="GenericDeck"/>
    /// is used for additional informations to place labwares on a <see cref="GenericDeck"/>
    /// </summary>
    /// <seealso cref="ConfigBase" />
    [DebuggerDisplay("Section: {Name} Orientation {ContentOrientation}")]
    public sealed class Section : ConfigBase
    {
        public Section()
        {
            // The GUID is created once per instance and is used only by `GetHashCode`. It is a
            // private field, so `XmlSerializer` does not store it, and each deserialized instance
            // gets a new one.
            _guid = Guid.NewGuid();
            // `SectionContent` is excluded from XML, so this constructor-created instance is what
            // a deserialized section starts with.
            SectionContent = new SectionContent();
        }
        /// <summary>
        /// Converts to unit, the value in µl to what it relates to in this section
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="value">The value in µl</param>
        /// <returns>The value in the units that fit the section</returns>
        public string ConvertToUNIT(Section section, int? value)
        {
            // Uses the `section` argument rather than `this`. `value.Value` throws
            // `InvalidOperationException` when `value` is null.
            decimal returnValue = default(decimal);

            // The unit depends on the type of the argument's `Content`, which is derived from its
            // `LabwareContent`.
            if (section.Content is Reservoir.Reservoir)
            {

                // For a reservoir, the input is divided by 100,000. For example, 250000 gives 2.5,
                // shown as "2.5 ml".
                returnValue = (decimal)value.Value / (1000 * 100);

                return $"{Math.Round(returnValue, 2)} ml";
            }

            // For other labware, the input is divided by 100. For example, 1234 gives 12.34, shown
            // as "12.34 µl". Both branches round to two decimals.
            returnValue = (decimal)value.Value / 100;
            return $"{Math.Round(returnValue, 2)} µl";
        }
        #region Base Properties

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                // The comparison is ordinal, so a change that only alters letter case still counts
                // as a change and raises a notification.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private int _locationX;
        public int Location_X
        {
            get => _locationX;
            set
            {
                if (_locationX == value)
                {
                    return;
                }
                _locationX = value;
                // The derived pixel property is notified together with the raw coordinate, so
                // bindings to either one refresh.
                OnPropertyChanged(nameof(Location_X_Pixel));
                OnPropertyChanged(nameof(Location_X));
            }
        }

        /// <summary>
        /// Computed on every read and not stored, so it always follows the current `Location_X`.
        /// </summary>
        public double Location_X_Pixel => Measurements.CalcPixel(Location_X, 1);

        private int _locationY;

        public int Location_Y
        {
            get => _locationY;
            set
            {
                if (_locationY == value)
                {
                    return;
                }
                _locationY = value;
                OnPropertyChanged(nameof(Location_Y_Pixel));
                OnPropertyChanged(nameof(Location_Y));
            }
        }

        public double Location_Y_Pixel => Measurements.CalcPixel(Location_Y, 1);

        private LabwareBase _content;
        private Guid _guid;

        private int _width;
        public int Width
        {
            get => _width;

            set
            {
                if (_width == value)
                {
                    return;
                }
                _width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        private int _length;
        public int Length
        {
            get => _length;
            set
            {
                if (_length == value)
                {
                    return;
                }
                _length = value;
                OnPropertyChanged(nameof(Length));
            }
        }

        private int _depth;
        public int Depth
        {
            get => _depth;
            set
            {
                if (_depth == value)
                {
                    return;
                }
                _depth = value;
                OnPropertyChanged(nameof(Depth));
            }
        }

        private IDeckContent _filler;

        [XmlIgnore]
        public IDeckContent Content
        {
            get => _filler;
            // The setter is private, so `Content` changes only through the `LabwareContent` setter
            // or `Dispose`.
            private set
            {
                if (Equals(_filler, value))
                {
                    return;
                }
                _filler = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        /// <summary>
        /// Serialized under the element name "Content", even though the property is named
        /// `LabwareContent`.
        /// </summary>
        [XmlElement("Content")]
        public LabwareBase LabwareContent
        {
            get => _content;
            set
            {
                if (_content == value)
                {
                    return;
                }
                _content = value;
                OnPropertyChanged(nameof(LabwareContent));
                // The `as` cast yields null when the labware does not implement `IDeckContent`, so
                // `Content` can be null while `LabwareContent` is set. This assignment raises its
                // own `Content` notification after the `LabwareContent` one.
                Content = value as IDeckContent;
            }
        }

        private Orientation _Coorientation;
        public Orientation ContentOrientation
        {
            get => _Coorientation;
            set
            {
                if (_Coorientation == value)
                {
                    return;
                }
                _Coorientation = value;
                OnPropertyChanged(nameof(ContentOrientation));
            }
        }

        private bool _isHighlighted;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                if (_isHighlighted == value)
                {
                    return;
                }
                _isHighlighted = value;
                OnPropertyChanged(nameof(IsHighlighted));
            }
        }

        private SectionContent _sectionContent;
        [XmlIgnore]
        public SectionContent SectionContent
        {
            get => _sectionContent;
            set
            {
                if (Equals(_sectionContent, value))
                {
                    return;
                }
                _sectionContent = value;
                OnPropertyChanged(nameof(SectionContent));
            }
        }
        #endregion
        #region Equality Members

        public override int GetHashCode()
        {
            return _guid.GetHashCode();
        }

        /// <summary>
        /// Two distinct sections are equal when `Location_X`, `Location_Y`, `Length` and `Width`
        /// all match. `Depth`, `Name`, orientation and content are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj is Section section)
            {
                if (Location_X != section.Location_X)
                {
                    return false;
                }
                if (Location_Y != section.Location_Y)
                {
                    return false;
                }
                if (Length != section.Length)
                {
                    return false;
                }
                if (Width != section.Width)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion
        #region IDisposable Support
        /// <summary>
        /// The base class is disposed first. Then the placed labware is disposed and detached;
        /// setting `LabwareContent` to null also sets `Content` to null through its setter. Then
        /// the section content is disposed and detached. Each of these setters raises a change
        /// notification when the value actually changes.
        /// </summary>
        public override void Dispose()
        {
           base.Dispose();
            LabwareContent?.DisposeIfNotNull();
            LabwareContent = null;
            Content = null;

            SectionContent?.DisposeIfNotNull();
            SectionContent = null;
        }
        #endregion
    }
}
