/*
 * Pairs a well coordinate with a volume as an XML-serializable configuration object whose setters
 * notify only when the value changes, with equality by value over both fields.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects.Complex
{
    /// <summary>
    /// Volume assigned to a single well, compared by value.
    /// </summary>
    public class VolumeElement : ConfigBase
    {
        private Pair<int, int> _well;
        private int _volume;

        [XmlElement]
        public Pair<int, int> Well
        {
            get { return _well; }
            set
            {
                if (Equals(_well, value)) return; _well = value; OnPropertyChanged("Well");
            }
        }

        [XmlAttribute]
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value) return; _volume = value; OnPropertyChanged("Volume");
            }
        }

        /// <summary>
        /// This is the parameterless constructor for XmlSerializer; Well stays null and Volume
        /// stays 0.
        /// </summary>
        public VolumeElement()
        {
        }

        public VolumeElement(Pair<int, int> coordinate, int volume = 0)
        {
            Well = coordinate;
            Volume = volume;
        }

        public override int GetHashCode()
        {
            // When Well is null, the lifted XOR yields null and the hash falls back to 0;
            // otherwise, for example, Volume 5 and a well hash of 3 give 6.
            return (Volume ^ Well?.GetHashCode()) ?? 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;

            var item = obj as VolumeElement;
            if (item != null)
            {
                if (Volume != item.Volume) return false;
                // Static Equals counts two null wells as equal and otherwise uses Pair's Equals.
                if (!Equals(Well, item.Well)) return false;

                return true;
            }

            return false;
        }
    }
}
