/*
 * Holds the dispensing settings of a step: speeds, pause, submerge depth, dispense type and a list
 * of start and end heights, together with the type, position and volume recorded from the last
 * dispense step, and gives them value equality. Equals returns false for a null or foreign object
 * and otherwise at the first member that differs, comparing the height list through
 * ContainerListComparer keyed by start and end height. DataPipettingContainer compares its
 * Dispense member with this class's == operator, so a change here changes how pipetting settings
 * compare.
 */
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Dispensing settings container
    /// </summary>
    public class DispenseContainer
    {
        public int DispenseSpeed { get; set; }
        public int DispensePause { get; set; }
        public UInt32 ExactDispenseSpeed { get; set; }
        public Int16 SubmergeDepthDisp { get; set; }
        // Information from last dispense step
        public int LastDispenseType { get; set; }
        public int LastDispensePosX { get; set; }
        public int LastDispensePosY { get; set; }
        //
        public int DispVariableHeights { get; set; }
        public int DispenseType { get; set; }
        public List<DispAspStartEndHeightContainer> DispStartEnd { get; set; }
        public UInt16 LastDispenseVolume { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is DispenseContainer)
            {
                var cont = obj as DispenseContainer;
                if (cont.DispenseSpeed != this.DispenseSpeed)
                    return false;
                if (cont.DispensePause != this.DispensePause)
                    return false;
                if (cont.ExactDispenseSpeed != this.ExactDispenseSpeed)
                    return false;
                if (cont.SubmergeDepthDisp != this.SubmergeDepthDisp)
                    return false;
                if (cont.LastDispenseType != this.LastDispenseType)
                    return false;
                if (cont.LastDispensePosX != this.LastDispensePosX)
                    return false;
                if (cont.LastDispensePosY != this.LastDispensePosY)
                    return false;
                if (cont.DispVariableHeights != this.DispVariableHeights)
                    return false;
                if (cont.DispenseType != this.DispenseType)
                    return false;
                // The selector reduces each height entry to its (StartHeight, EndHeight) tuple, so
                // the lists are handed over as pairs of heights.
                if (!ContainerListComparer.AreEqual(cont.DispStartEnd, this.DispStartEnd, h => (h.StartHeight, h.EndHeight)))
                    return false;
                if (cont.LastDispenseVolume != this.LastDispenseVolume)
                    return false;

                return true;
            }
            return false;
        }
        public static bool operator ==(DispenseContainer a, DispenseContainer b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Both casts go to object so these null checks do not call this operator again; a null
            // compared with an instance yields false without calling Equals, which would throw on
            // a null a.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(DispenseContainer a, DispenseContainer b)
        {
            return !(a == b);
        }
    }
}
