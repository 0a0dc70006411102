/*
 * Describes where a step takes liquid from or puts it to: a list of well positions, plus type,
 * count, spacing, offsets from the middle of the first container and a height range, with value
 * equality. Equals compares the scalar members one by one and hands the well list to
 * ContainerListComparer with a selector that keys each entry by its X and Y well position. The
 * operators settle the null and same-instance cases before calling Equals.
 */
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Source and target container with the container and well position lists
    /// </summary>
    public class DataSourceTargetContainer
    {
        public List<SourceTargetWellPosContainer> WellPosContainer { get; set; }  // position and container type
        public int SourceType { get; set; }
        public int Number { get; set; }
        public UInt16 Spacing { get; set; }   // spacing between wells on multiple containers
        public int OffsetX { get; set; }       // X offset from middle of (first) container
        public int OffsetY { get; set; }       // Y offset from middle of (first) container
        public Int16 MinHeight { get; set; }
        public Int16 MaxHeight { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is DataSourceTargetContainer)
            {
                var cont = obj as DataSourceTargetContainer;
                if (cont.SourceType != this.SourceType)
                    return false;
                if (cont.Number != this.Number)
                    return false;
                if (cont.Spacing != this.Spacing)
                    return false;
                if (cont.OffsetX != this.OffsetX)
                    return false;
                if (cont.OffsetY != this.OffsetY)
                    return false;
                if (cont.MinHeight != this.MinHeight)
                    return false;
                // The selector reduces each entry to its (WellPosX, WellPosY) tuple before the
                // lists are compared.
                if (!ContainerListComparer.AreEqual(cont.WellPosContainer, this.WellPosContainer, w => (w.WellPosX, w.WellPosY)))
                    return false;
                if (cont.MaxHeight != this.MaxHeight)
                    return false;

                return true;
            }
            return false;
        }
        public static bool operator ==(DataSourceTargetContainer a, DataSourceTargetContainer b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Reached only when the references differ, so one null and one non-null operand means
            // unequal; two nulls were already caught by ReferenceEquals, and a null a never
            // reaches a.Equals, which would throw.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(DataSourceTargetContainer a, DataSourceTargetContainer b)
        {
            return !(a == b);
        }
    }
}
