/*
 * Icon control for Plate items that reuses the base drawing logic; DefaultStyleKey makes WPF look
 * up a style keyed to this type.
 */
using System.Windows;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Controls
{
    public class PlateControl_Icon : DeckContentControl_Icon_Base<Plate, PlateMeasurements>
    {
        public PlateControl_Icon()
        {
            this.DefaultStyleKey = typeof(PlateControl_Icon);
        }
    }
}
