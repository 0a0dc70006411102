/*
 * Well layout for a reservoir: the shared well configuration plus a reservoir type and a well
 * length kept in step with RowGap.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Library.Labware.BaseObjects;

namespace ASSIST_Plus.Library.Labware.Reservoir
{
    public class ReservoirWellConfiguration : WellConfigurationBase
    {
        public ReservoirWellConfiguration()
        {
            // A reservoir starts with a single row; Length then defines that row's pitch.
            RowCount = 1;
        }

        private int _volumeNominal;
        private int _rowGap;
        private ReservoirType _type;

        
        /// <summary>
        /// Setting Length sets the base RowGap to the same value, so a well spans exactly one row
        /// pitch.
        /// </summary>
        [XmlElement]
        public int Length
        {
            get { return _rowGap; }
            set
            {
                // Length reads its own field rather than the base RowGap, so the early return and
                // the getter ignore any RowGap change made elsewhere.
                if (_rowGap == value) { return; }
                _rowGap = value;
                RowGap = value;
                OnPropertyChanged("Length");
            }
        }

        public ReservoirType Type
        {
            get { return _type; }
            set
            {
                // Notifies only on a real change, so reassigning the same type raises nothing.
                if (_type == value) { return; }
                _type = value;
                OnPropertyChanged("Type");
            }
        }
    }
}
