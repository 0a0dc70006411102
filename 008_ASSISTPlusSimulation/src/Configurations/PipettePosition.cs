#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Utility;

#endregion

namespace ASSIST_Plus.Simulation.Configurations
{
    /// <summary>
    /// Objects of this class contain a location (defined by the <see cref="Section"/> and column/row) where a pipette is located for a test-task. An object of this class is unique.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Section.Name} ({Column}:{Row})")]
    public class PipettePosition : IDisposable
    {
        internal bool isnullorempty;

        /// <summary>
        /// Creates a new object of the <see cref="PipettePosition"/> class.
        /// </summary>
        /// <param name="section">The <see cref="Section"/> where the pipettes are located in. It has to contain an <see cref="MCoLabware"/> object with a <see cref="ChannelConfiguration"/> which matches the selected pipette.</param>
        /// <param name="column">The first column to use in the <see cref="Section"/>, or -1 for all columns.</param>
        /// <param name="row">The first row to use in the <see cref="Section"/>. Might be set to -1 to use all rows.</param>
        public PipettePosition(Section section, int column = 0, int row = 0)
        {
            Section = section;
            // Column and Row are read from this first entry, so this constructor keeps them
            // exactly as passed, -1 included.
            Wells = new List<Tuple<int, int>> { Tuple.Create(column, row) };
            // -1 is the colour index whenever no colour group is given.
            ColorIndex = -1;
        }

        /// <summary>
        /// Creates a new object of the <see cref="PipettePosition"/> class.
        /// </summary>
        /// <param name="section">The <see cref="Section"/> where the pipettes are located in. It has to contain an <see cref="MCoLabware"/> object with a <see cref="ChannelConfiguration"/> which matches the selected pipette.</param>
        /// <param name="wells">A <see cref="List{T}"/> of column/row combinations specifying the first wells to use for each channel for this test-task.</param>
        public PipettePosition(Section section, List<Tuple<int, int>> wells)
        {
            Section = section;
            // The caller's list is stored as given, not copied, so later changes to it change
            // Wells and the result of Equals. A null list makes Column and Row throw; an empty one
            // makes both 0.
            Wells = wells;
            ColorIndex = -1;
        }

        /// <summary>
        /// Creates a new object of the <see cref="PipettePosition"/> class.
        /// </summary>
        /// <param name="section">The <see cref="Section"/> where the pipettes are located in. It has to contain an <see cref="MCoLabware"/> object with a <see cref="ChannelConfiguration"/> which matches the selected pipette.</param>
        /// <param name="column">The first column to use in the <see cref="Section"/>, or -1 for all columns.</param>
        /// <param name="row">The first row to use in the <see cref="Section"/>. Might be set to -1 to use all rows.</param>
        /// <param name="colorIndex">Index of the color group the <see cref="PipettePosition"/> is assigned to.</param>
        public PipettePosition(Section section, int column, int row, int colorIndex)
        {
            Section = section;
            Wells = new List<Tuple<int, int>> { Tuple.Create( column, row ) };
            ColorIndex = colorIndex;
        }

        /// <summary>
        /// Creates a new object of the <see cref="PipettePosition"/> class.
        /// </summary>
        /// <param name="section">The <see cref="Section"/> where the pipettes are located in. It has to contain an <see cref="MCoLabware"/> object with a <see cref="ChannelConfiguration"/> which matches the selected pipette.</param>
        /// <param name="wells">A <see cref="List{T}"/> of column/row combinations specifying the first wells to use for each channel for this test-task.</param>
        /// <param name="colorIndex">Index of the color group the <see cref="PipettePosition"/> is assigned to.</param>
        public PipettePosition(Section section, List<Tuple<int, int>> wells, int colorIndex)
        {
            Section = section;
            Wells = wells;
            ColorIndex = colorIndex;
        }

        /// <summary>
        /// Gets the <see cref="Section"/> where the pipettes are located in. It has to contain an <see cref="MCoLabware"/> object with a <see cref="ChannelConfiguration"/> which matches the selected pipette.
        /// </summary>
        public Section Section { get; private set; }

        /// <summary>
        /// Gets the column/row combinations specifying the first wells to use for each channel for this test-task.
        /// </summary>
        public List<Tuple<int, int>> Wells { get; }

        /// <summary>
        /// Gets the first column to use in the <see cref="Section"/>, or -1 for all columns.
        /// </summary>
        public int Column => Wells.FirstOrDefault()?.Item1 ?? 0;

        /// <summary>
        /// Gets the first row to use in the <see cref="Section"/>. Might be set to -1 to use all rows.
        /// </summary>
        public int Row => Wells.FirstOrDefault()?.Item2 ?? 0;

        /// <summary>
        /// Gets index of the color group the <see cref="PipettePosition"/> is assigned to.
        /// </summary>
        public int ColorIndex { get; }

        #region operators

        /// <summary>
        /// Compares for inequality.
        /// </summary>
        /// <returns><c>true</c> if the values of <paramref name="a" /> and <paramref name="b" /> are not equal, otherwise <c>false</c>.</returns>
        public static bool operator !=(PipettePosition a, PipettePosition b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Compares for equality.
        /// </summary>
        /// <returns><c>true</c> if the values of <paramref name="a" /> and <paramref name="b" /> are equal, otherwise <c>false</c>.</returns>
        public static bool operator ==(PipettePosition a, PipettePosition b)
        {
            // Also covers two null operands, which are equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Returning here keeps a null left operand from reaching Equals and throwing.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            return a.Equals(b);
        }
        #endregion

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Built only from the first well, so equal positions always hash alike. Section, the
            // other wells and ColorIndex are ignored. Swapped values collide, e.g. Row 2, Column 3
            // and Row 3, Column 2 both give 2 ^ 3 = 1.
            return Row ^ Column;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // ColorIndex takes no part in equality, so positions that differ only in colour group
            // compare equal.
            if (obj is PipettePosition item)
            {
                // Section must be set here; after Dispose it is null and this call throws.
                if (!Section.Equals(item.Section))
                {
                    return false;
                }

                // The same section with different Content counts as a different position.
                if (!Section.Content.Equals(item.Section.Content))
                {
                    return false;
                }

                // Order matters and tuples compare by their values, so the same wells in another
                // order are not equal.
                if (!Wells.SequenceEqual(item.Wells))
                {
                    return false;
                }

                if (Column != item.Column)
                {
                    return false;
                }

                if (Row != item.Row)
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Afterwards the instance cannot be compared with Equals or == against a non-null
            // value, because Section is gone.
            Section = null;

            Wells.DisposeList();
        }
    }
}
