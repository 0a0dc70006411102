/*
 * Side view for tube holders: it combines tube holder content and measurements with plate well
 * configuration and looks up its own style by this type.
 */
namespace ASSIST_Plus.Controls
{
    #region Using statements

    using Library.Labware.Plate;
    using Library.Labware.Tubeholder;

    #endregion

    public class TubeholderControl_Side : DeckContentControl_Side_Base<Tubeholder, PlateWellConfiguration,
    TubeholderMeasurements>
    {
        #region Constructor

        public TubeholderControl_Side()
        {
            DefaultStyleKey = typeof(TubeholderControl_Side);
        }

        #endregion
    }
}
