/*
 * Well outline shapes, circle or square, each with a Description key string.
 */
using System.ComponentModel;

namespace ASSIST_Plus.Library.Enums
{
    public enum WellShape
    {
        [Description("Library_Plate_WellShape_Circle")]
        Circle,
        [Description("Library_Plate_WellShape_Square")]
        Square,
    }
}
