/*
 * A configuration element that stores an X/Y/Z offset for a section as XML attributes. Each setter
 * calls OnPropertyChanged only when the value changes. Value equality and a matching hash allow
 * the element to be found by content.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects.Complex
{
    public class SectionOffsetElement : ConfigBase
    {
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

        private double _x;
        [XmlAttribute]
        public double X
        {
            get { return _x; }
            set
            {
                // This is an exact double comparison, so a value that differs only by rounding
                // still counts as a change.
                if (_x == value)
                {
                    return;
                }
                _x = value;
                OnPropertyChanged("X");
            }
        }

        private double _y;
        [XmlAttribute]
        public double Y
        {
            get { return _y; }
            set
            {
                if (_y == value)
                {
                    return;
                }
                _y = value;
                OnPropertyChanged("Y");
            }
        }

        private double _z;
        [XmlAttribute]
        public double Z
        {
            get { return _z; }
            set
            {
                if (_z == value)
                {
                    return;
                }
                _z = value;
                OnPropertyChanged("Z");
            }
        }

        public SectionOffsetElement()
        {
        }

        public SectionOffsetElement(int section, double x, double y, double z)
        {
            Section = section;
            X = x;
            Y = y;
            Z = z;
        }

        public override bool Equals(object obj)
        {
            SectionOffsetElement other = obj as SectionOffsetElement;
            // Coordinates are compared with exact ==, so 0.1+0.2 and 0.3 are treated as different.
            if (other != null && other.Section == Section && other.X == X &&
                other.Y == Y && other.Z == Z)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The four values are joined into one string and that string is hashed. For example,
            // Section 1, X 2, Y 3, Z 4 give "1234". Section 12, X 3, Y 4, Z 5 and Section 1, X 23,
            // Y 4, Z 5 both give "12345". These share a hash but are not Equal.
            return string.Concat(Section, X, Y, Z).GetHashCode();
        }
    }
}
