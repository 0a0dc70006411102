/*
 * Plate is a PlateBase over PlateMeasurements with no state of its own. It counts as equal only
 * when the base comparison succeeds and the other object is also a Plate.
 */
namespace ASSIST_Plus.Library.Labware.Plate
{
    public class Plate : PlateBase<PlateMeasurements>
    {

        #region Konstruktoren

        public Plate()
        {

        }

        public Plate(bool isNew = false) : base(isNew)
        {

        }

        #endregion


        #region Overrides
        public override int GetHashCode() { return base.GetHashCode(); }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                // ReSharper disable once MergeCastWithTypeCheck
                if (obj is Plate labware) { return true; }
            }

            return false;
        }
        #endregion
    }
}
