using System.ComponentModel;

namespace ASSIST_Plus.Library.Labware.Reservoir
{
    public enum ReservoirType
    {
        /// <summary>
        /// The Description values are resource keys for display text.
        /// </summary>
        [Description("Library_Reservoir_Config_Type_Block")]Block,
        [Description("Library_Reservoir_Config_Type_VShape_10ml")]V_Shape_10,
        [Description("Library_Reservoir_Config_Type_VShape_25ml")]V_Shape_25,
        [Description("Library_Reservoir_Config_Type_VShape_100ml")]V_Shape_100,
        /// <summary>
        /// Custom layout; the side views are not implemented for it.
        /// </summary>
        CUSTOM
    }
}
