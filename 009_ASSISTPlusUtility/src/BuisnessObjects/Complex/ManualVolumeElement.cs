/*
 * A configuration element that ties a list of well coordinate pairs to a section and a volume,
 * with an optional color index, and serializes them as an XML array and attributes. Each setter
 * returns early when the value is unchanged, so OnPropertyChanged runs only on a real change.
 * Equals and GetHashCode let elements be compared and placed in hashed collections.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects.Complex
{
    public class ManualVolumeElement : ConfigBase
    {
        private List<Pair<int, int>> _wellCoordinates;

        [XmlArray]
        public List<Pair<int, int>> WellCoordinates
        {
            get { return _wellCoordinates; }
            set
            {
                // The static Equals on a List compares references, so assigning a different list
                // with the same pairs still counts as a change.
                if (Equals(_wellCoordinates, value))
                {
                    return;
                }
                _wellCoordinates = value;
                OnPropertyChanged("WellCoordinates");
            }
        }

        private int _volume;
        [XmlAttribute]
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value)
                {
                    return;
                }
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }

        private int _section;
        [XmlAttribute]
        public int Section
        {
            get { return _section; }
            set
            {
                if (_section == value)
                {
                    return;
                }
                _section = value;
                OnPropertyChanged("Section");
            }
        }

        /// <summary>
        /// -1 is the starting value; ColorIndex is not part of Equals or GetHashCode.
        /// </summary>
        private int _colorIndex = -1;
        [XmlAttribute]
        public int ColorIndex
        {
            get { return _colorIndex; }
            set
            {
                if (_colorIndex == value)
                    return;
                _colorIndex = value;
                OnPropertyChanged("ColorIndex");
            }
        }

        public ManualVolumeElement()
        {
        }

        /// <summary>
        /// The properties are set through their setters, so a volume of 0 or a section of 0 raises
        /// no change notification, because the fields already hold 0.
        /// </summary>
        public ManualVolumeElement(List<Pair<int, int>> coordinates, int section, int volume=0)
        {
            WellCoordinates = coordinates;
            Volume = volume;
            Section = section;
        }

        public override bool Equals(object obj)
        {
            ManualVolumeElement other = obj as ManualVolumeElement;
            // The coordinate lists are compared with ==, which means the same list instance, not
            // equal contents; ColorIndex is ignored.
            if (other != null && other.Volume == Volume && other.Section == Section &&
                other.WellCoordinates == WellCoordinates)
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Example: Volume 5 and Section 2 give 10 plus the list's hash. Two elements that are
            // Equal share the same list, so their hashes match.
            return Volume*Section + WellCoordinates.GetHashCode();
        }
    }
}
