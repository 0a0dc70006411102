/*
 * Holds one step's pipetting settings, which bundle the aspiration and dispense settings with
 * clearance heights and volumes, and gives them value equality. Equals checks that the other
 * object has this type, then compares nested containers through their == operators, scalars
 * directly and the Volume array element by element, and returns false at the first difference. The
 * == and != operators settle the null and same-instance cases before they call Equals.
 */
using System;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Pipetting properties container containing the aspiration and dispensing settings
    /// </summary>
    public class DataPipettingContainer
    {
        public AspirationContainer Aspiration { get; set; }
        public DispenseContainer Dispense { get; set; }
        public int SampleCount { get; set; }
        public int StClearHeight { get; set; }
        public int TipLoadClearHeight { get; set; }
        public UInt16 ExtraBlowoutVolume { get; set; }
        public UInt16 BottomAirGapVolume { get; set; }
        public UInt16[] Volume { get; set; }
        public UInt16 FirstDispense { get; set; }
        public int SlowLiquidExit { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is DataPipettingContainer)
            {
                var cont = obj as DataPipettingContainer;
                // Nested containers go through their types' == operators; for DispenseContainer
                // that operator compares values, not references.
                if (cont.Aspiration != this.Aspiration)
                    return false;
                if (cont.Dispense != this.Dispense)
                    return false;
                if (cont.StClearHeight != this.StClearHeight)
                    return false;
                if (cont.TipLoadClearHeight != this.TipLoadClearHeight)
                    return false;
                if (cont.ExtraBlowoutVolume != this.ExtraBlowoutVolume)
                    return false;
                if (cont.BottomAirGapVolume != this.BottomAirGapVolume)
                    return false;
                // A plain != here would compare array references; the structural comparer walks
                // the elements instead, so {50, 100} and {50, 100} held in two different arrays
                // are equal, two null arrays match, and arrays of different length are unequal.
                if (!System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(cont.Volume, this.Volume))
                    return false;
                if (cont.FirstDispense != this.FirstDispense)
                    return false;
                if (cont.SlowLiquidExit != this.SlowLiquidExit)
                    return false;

                return true;
            }
            return false;
        }
        public static bool operator ==(DataPipettingContainer a, DataPipettingContainer b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // The casts to object force a reference comparison; without them a == null would call
            // this operator again and recurse without end.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(DataPipettingContainer a, DataPipettingContainer b)
        {
            return !(a == b);
        }
    }
}
