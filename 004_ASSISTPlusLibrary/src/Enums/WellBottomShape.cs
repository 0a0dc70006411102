/*
 * Well bottom shapes, each tagged with a Description key of the form
 * Library_Plate_WellBottomShape_ plus the shape name.
 */
using System.ComponentModel;

namespace ASSIST_Plus.Library.Enums
{
    public enum WellBottomShape
    {
        [Description("Library_Plate_WellBottomShape_Circle")]
        Circle,
        [Description("Library_Plate_WellBottomShape_Square")]
        Square,
        [Description("Library_Plate_WellBottomShape_CShape")]
        CShape,
        [Description("Library_Plate_WellBottomShape_VShape")]
        VShape,
    }
}
