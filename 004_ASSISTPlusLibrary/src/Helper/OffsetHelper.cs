using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using System.Windows;

namespace ASSIST_Plus.Library.Helper
{
    /// <summary>
    /// Picks the per-element extent used for well offsets. Reservoirs are the special case because
    /// their wells have a separate length next to the size.
    /// </summary>
    public static class OffsetHelper
    {
        /// <summary>
        /// Calculates the element height used to calculate the well offsets in <see cref="GetOffsettElementHeight(Labware.Deck.Section,Labware.BaseObjects.IDeckContent)"/>
        /// </summary>
        public static int GetOffsettElementHeight(Section section, IDeckContent item)
        {
            // Every non-reservoir labware uses its pitch (row gap) here, regardless of section
            // orientation.
            if (!(item is Labware.Reservoir.Reservoir))
                return item.Wells.RowGap;

            // A null section counts as not landscape, so a reservoir then falls back to the well
            // size.
            if (section?.ContentOrientation != Orientation.Landscape)
                return item.Wells.Size;

            return (item as Labware.Reservoir.Reservoir).Wells.Length;
        }

        /// <summary>
        /// Calculates the element width used to calculate the well offsets in <see cref="GetOffsettElementWidth(Labware.Deck.Section,Labware.BaseObjects.IDeckContent)"/>
        /// </summary>
        public static int GetOffsettElementWidth(Section section, IDeckContent item)
        {
            if (!(item is Labware.Reservoir.Reservoir))
                return item.Wells.CollumnGap;

            // Mirrors the height rule. The length is used for width only in portrait, because the
            // reservoir is rotated there.
            if (section?.ContentOrientation != Orientation.Portrait)
                return item.Wells.Size;

            return (item as Labware.Reservoir.Reservoir).Wells.Length;
        }
    }
}
