/*
 * Contract for deck content: its measurements and well configuration, plus the first hole position
 * and the list of wells, both computed for a given Orientation.
 */
using ASSIST_Plus.Library.Labware.Deck;
using System.Collections.Generic;
using System.Windows;

namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    public interface IDeckContent
    {
        Measurements Measurements { get; }
        WellConfigurationBase Wells { get; }
        Point GetFirstHolePositionByOrientation(Orientation orientation);
        List<Well> CreateWells(Orientation orientation);
    }
}
