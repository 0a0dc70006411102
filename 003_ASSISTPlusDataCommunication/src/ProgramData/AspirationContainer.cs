using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Aspiration settings container
    /// </summary>
    public class AspirationContainer
    {
        public int AspirationSpeed { get; set; }
        public int AspirationPause { get; set; }
        public UInt32 ExactAspirationSpeed { get; set; }
        public Int16 SubmergeDepthAsp { get; set; }
        public int AspVariableHeights { get; set; }
        public List<DispAspStartEndHeightContainer> AspStartEnd { get; set; }

        /// <summary>
        /// Compares every field; the height list by its heights, as DispenseContainer does. Null or
        /// another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AspirationContainer)
            {
                var cont = obj as AspirationContainer;
                if (cont.AspirationSpeed != this.AspirationSpeed)
                    return false;
                if (cont.AspirationPause != this.AspirationPause)
                    return false;
                if (cont.ExactAspirationSpeed != this.ExactAspirationSpeed)
                    return false;
                if (cont.SubmergeDepthAsp != this.SubmergeDepthAsp)
                    return false;
                if (cont.AspVariableHeights != this.AspVariableHeights)
                    return false;
                if (!ContainerListComparer.AreEqual(cont.AspStartEnd, this.AspStartEnd, h => (h.StartHeight, h.EndHeight)))
                    return false;

                return true;
            }
            return false;
        }
        /// <summary>
        /// DataPipettingContainer compares its Aspiration through this operator: two null settings
        /// are equal, a single null is not.
        /// </summary>
        public static bool operator ==(AspirationContainer a, AspirationContainer b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(AspirationContainer a, AspirationContainer b)
        {
            return !(a == b);
        }
    }
}
