/*
 * Icon control for Tubeholder items that reuses the base drawing logic, with its style looked up
 * under this type.
 */
using ASSIST_Plus.Library.Labware.Tubeholder;

namespace ASSIST_Plus.Controls
{
    public class TubeholderControl_Icon : DeckContentControl_Icon_Base<Tubeholder, TubeholderMeasurements>
    {
        public TubeholderControl_Icon()
        {
            this.DefaultStyleKey = typeof(TubeholderControl_Icon);
        }
    }
}
