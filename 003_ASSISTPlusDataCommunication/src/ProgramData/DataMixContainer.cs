/*
 * Holds the mix settings of one source or target and gives them value equality. Equals checks each
 * scalar field in turn and the height list element by element, so two containers with separate but
 * matching lists compare equal; the operators wrap Equals with null handling.
 */
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Mix settings container of a source or target
    /// </summary>
    public class DataMixContainer
    {
        public int Mix { get; set; }
        public UInt16 Mix_Volume { get; set; }
        public int Mix_Speed { get; set; }
        public UInt32 Mix_ExactSpeed { get; set; }
        public int Mix_MixPause { get; set; }
        public int Mix_Cycles { get; set; }
        /// <summary>
        /// May be null: two null lists count as equal, but null against an empty list does not.
        /// </summary>
        public List<MixStartEndHeightContainer> MixHeightContainer { get; set; }
        public int Mix_AutomaticHeight { get; set; }
        // target only
        public int Mix_TargetBlowout { get; set; }
        public Int16 Mix_SubmergeDepth { get; set; }

        /// <summary>
        /// Compares every field; the height list by its heights. Null or another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The type test is false for null, so a null argument ends at the final return false.
            if (obj is DataMixContainer)
            {
                var cont = obj as DataMixContainer;
                if (cont.Mix != this.Mix)
                    return false;
                if (cont.Mix_Volume != this.Mix_Volume)
                    return false;
                if (cont.Mix_Speed != this.Mix_Speed)
                    return false;
                if (cont.Mix_ExactSpeed != this.Mix_ExactSpeed)
                    return false;
                if (cont.Mix_MixPause != this.Mix_MixPause)
                    return false;
                if (cont.Mix_Cycles != this.Mix_Cycles)
                    return false;
                // Heights are compared in order, so [(1,2),(3,4)] and [(3,4),(1,2)] are unequal.
                if (!ContainerListComparer.AreEqual(cont.MixHeightContainer, this.MixHeightContainer, h => (h.StartHeight, h.EndHeight)))
                    return false;
                if (cont.Mix_AutomaticHeight != this.Mix_AutomaticHeight)
                    return false;
                if (cont.Mix_TargetBlowout != this.Mix_TargetBlowout)
                    return false;
                if (cont.Mix_SubmergeDepth != this.Mix_SubmergeDepth)
                    return false;

                return true;
            }
            return false;
        }
        /// <summary>
        /// StepContainer compares its mix settings through this operator: two null settings are
        /// equal, a single null is not.
        /// </summary>
        public static bool operator ==(DataMixContainer a, DataMixContainer b)
        {
            // Catches both the same instance and two nulls before Equals is reached.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // The casts to object keep these null tests from calling this operator again and
            // recursing.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(DataMixContainer a, DataMixContainer b)
        {
            return !(a == b);
        }
    }
}
