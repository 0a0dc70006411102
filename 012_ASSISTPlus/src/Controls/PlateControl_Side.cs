/*
 * Side view for plates: it binds the generic side-view base to plate content and measurements and
 * uses its own style key.
 */
namespace ASSIST_Plus.Controls
{
    #region Using statements

    using Library.Labware.Plate;

    #endregion

    public class PlateControl_Side : DeckContentControl_Side_Base<Plate, PlateWellConfiguration, PlateMeasurements>
    {
        #region Constructor

        public PlateControl_Side()
        {
            DefaultStyleKey = typeof(PlateControl_Side);
        }

        #endregion
    }
}
