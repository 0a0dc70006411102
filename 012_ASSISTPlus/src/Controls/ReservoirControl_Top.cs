/*
 * Reservoir top view: the generic top-view base bound to reservoir types, with its own style and
 * the plate identifier collapsed.
 */
using ASSIST_Plus.Library.Labware.Reservoir;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    public sealed class ReservoirControl_Top : DeckContentControl_Top_Base<Reservoir, ReservoirWellConfiguration, ReservoirMeasurements>
    {
        public ReservoirControl_Top() : base()
        {
            DefaultStyleKey = typeof(ReservoirControl_Top);
            PlateIdentifierVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only wells are drawn, on the inner canvas; this override adds nothing to the outer
        /// canvas.
        /// </summary>
        protected override void CreateTopView(Canvas outerCanvas, Canvas innerCanvas)
        {
            CreateWells(innerCanvas);
        }
    }
}
