/*
 * Generic plate labware built on DeckContentBase, with the measurement type M tied to
 * PlateWellConfiguration. It adds a display name, plus an equality check that also compares the
 * well configuration and the measurements.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Library.Labware.BaseObjects;

namespace ASSIST_Plus.Library.Labware.Plate
{
    public class PlateBase<M> : DeckContentBase<PlateWellConfiguration, M> where M : Measurements<PlateWellConfiguration>, new()
    {

        #region Konstruktoren

        public PlateBase()
        {

        }

        public PlateBase(bool isNew = false) : base(isNew)
        {

        }

        #endregion

        #region UniqueName

        /// <summary>
        /// Wells must be set before this name is read. Example: a NominalWellVolume of 20000 puts
        /// 200 in front of the µl unit.
        /// </summary>
        [XmlIgnore] public override string UniqueName { get { return $"{Manufacturer} {Name} {Wells.NominalWellVolume / 100} µl"; } }

        #endregion


        #region Overrides

        public override int GetHashCode() { return base.GetHashCode(); }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                // ReSharper disable once MergeCastWithTypeCheck
                if (obj is PlateBase<M> plate)
                {
                    // Returns false when this plate lacks Wells or Measurements, even if the other
                    // plate lacks them too. The other plate's values are passed to Equals as they
                    // are.
                    if (Wells == null || Measurements == null) { return false; }
                    if (!Wells.Equals(plate.Wells)) { return false; }
                    if (!Measurements.Equals(plate.Measurements)) { return false; }

                    return true;

                }
            }

            return false;
        }
        #endregion
    }
}
