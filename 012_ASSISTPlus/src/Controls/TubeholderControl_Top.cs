/*
 * Draws the top view of a tube holder: each rebuild removes every Viewbox on the outer canvas,
 * draws the wells on the inner canvas, then redraws row and column identifiers unless they are
 * collapsed.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Tubeholder;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    public class TubeholderControl_Top : DeckContentControl_Top_Base<Tubeholder, PlateWellConfiguration, TubeholderMeasurements>
    {
        public TubeholderControl_Top()
        {
            DefaultStyleKey = typeof(TubeholderControl_Top);
        }

        /// <summary>
        /// Rebuilds the top view: stale identifier viewboxes are removed before the wells and the
        /// new identifiers are drawn.
        /// </summary>
        protected override void CreateTopView(Canvas outerCanvas, Canvas innerCanvas)
        {
            // Without an inner canvas nothing is cleared or drawn.
            if (innerCanvas != null)
            {
                double wellPixel = Measurements.CalcPixel(Item.Wells.Size, 1);

                // ToList takes a snapshot, so removing children does not change the collection
                // being enumerated.
                foreach (Viewbox vb in outerCanvas.Children.OfType<Viewbox>().ToList())
                {
                    outerCanvas.Children.Remove(vb);
                }

                CreateWells(innerCanvas);

                // Hidden identifiers are still drawn; only Collapsed skips them.
                if (this.PlateIdentifierVisibility != Visibility.Collapsed)
                {
                    CreateRowIdentifier(wellPixel, outerCanvas);
                    CreateCollumnIdentifier(wellPixel, outerCanvas);
                }
            }
        }
    }
}
