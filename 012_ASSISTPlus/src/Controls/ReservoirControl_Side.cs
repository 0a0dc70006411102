/*
 * Reservoir side view: binds the generic side-view base to reservoir labware types, picks its own
 * default style and collapses the plate identifier.
 */
using ASSIST_Plus.Library.Labware.Reservoir;
using System.Windows;

namespace ASSIST_Plus.Controls
{
    public sealed class ReservoirControl_Side : DeckContentControl_Side_Base<Reservoir, ReservoirWellConfiguration, ReservoirMeasurements>
    {
        public ReservoirControl_Side() : base()
        {
            DefaultStyleKey = typeof(ReservoirControl_Side);
            PlateIdentifierVisibility = Visibility.Collapsed;
        }
    }
}
