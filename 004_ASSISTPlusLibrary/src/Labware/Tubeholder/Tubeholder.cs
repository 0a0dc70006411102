/*
 * Defines tube-holder labware as a PlateBase over TubeholderMeasurements, narrowing equality so
 * that only tube holders can match.
 */
namespace ASSIST_Plus.Library.Labware.Tubeholder
{
    using System.Windows;
    using ASSIST_Plus.Library.Enums;
    using ASSIST_Plus.Library.Labware.BaseObjects;
    using ASSIST_Plus.Library.Labware.Deck;
    using ASSIST_Plus.Library.Labware.Plate;

    /// <summary>
    /// Describes a tube-holder labware.
    /// </summary>
    public class Tubeholder : PlateBase<TubeholderMeasurements>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Tubeholder"/> Klasse.
        /// </summary>
        public Tubeholder()
        {
        }

        public Tubeholder(bool isNew = false)
            : base(isNew)
        {
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns true only when base equality holds and obj is also a Tubeholder. GetHashCode
        /// stays with the base, which remains consistent because this only narrows base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj) && obj is Tubeholder)
            {
                return true;
            }
            return false;
        }
    }
}
