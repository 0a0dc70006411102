/*
 * Holds a well selection on one deck section, with a spacing and a working-direction flag, as an
 * XML-serializable configuration object. Each setter ignores an equal value and otherwise stores
 * it and raises OnPropertyChanged. Equality compares all four properties by value, and the hash
 * uses only the two integers so that equal objects hash alike.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects.Complex
{
    public class SelectionElement : ConfigBase
    {
        private int _deckSection;
        private List<Pair<int, int>> _wells;
        private int _spacing;
        private bool _workingDirection;

        [XmlAttribute]
        public int DeckSection
        {
            get { return _deckSection; }
            set
            {
                if (_deckSection == value) return; _deckSection = value; OnPropertyChanged("DeckSection");
            }
        }

        [XmlArray]
        public List<Pair<int, int>> Wells
        {
            get { return _wells; }
            set
            {
                // This compares list references, so assigning a new list with the same contents
                // still notifies, while adding or removing wells in place does not.
                if (Equals(_wells, value)) return;_wells = value; OnPropertyChanged("Wells"); 
            }
        }

        [XmlAttribute]
        public int Spacing
        {
            get { return _spacing; }
            set
            {
                if (_spacing == value) return; _spacing = value; OnPropertyChanged("Spacing");
            }
        }

        [XmlAttribute]
        public bool WorkingDirection
        {
            get { return _workingDirection; }
            set
            {
                if (_workingDirection == value) return; _workingDirection = value; OnPropertyChanged("WorkingDirection");
            }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; both integers start at -1 and the
        /// well list starts empty.
        /// </summary>
        public SelectionElement()
        {
            DeckSection = -1;
            Wells = new List<Pair<int, int>>();
            Spacing = -1;
            WorkingDirection = false;
        }

        public SelectionElement(int deckSection, List<Pair<int, int>> wells, int spacing, bool workingDirection)
        {
            DeckSection = deckSection;
            // A null list is replaced by an empty one.
            Wells = wells ?? new List<Pair<int, int>>();
            Spacing = spacing;
            WorkingDirection = workingDirection;
        }

        public override int GetHashCode()
        {
            // For example, DeckSection 2 and Spacing 3 give 2 ^ 3 = 1.
            return DeckSection ^ Spacing;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;

            var item = obj as SelectionElement;
            if (item != null)
            {
                if (DeckSection != item.DeckSection) return false;
                if (Spacing != item.Spacing) return false;
                if (WorkingDirection != item.WorkingDirection) return false;
                // The lists are compared element by element in order, so the same wells in a
                // different order make the elements unequal.
                if (Wells != null ? !Wells.SequenceEqual(item.Wells) : item.Wells != null) return false;
                return true;
                
            }

            return false;
        }

    }
}
