/*
 * Selection roles a well can take, each Description naming a brush; Source and FillSelection share
 * SourceBrush, ManualFilling and Offset have none, and Prev sits apart at 1000.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ASSIST_Plus.Library.Enums
{
    public enum WellSelection
    {
        [Description("LabwareNormalForegroundBrush")]
        None = 0,
        [Description("SourceBrush")]
        Source = 1,
        [Description("TargetBrush")]
        Target = 2,
        [Description("WasteBrush")]
        Waste = 3,
        [Description("SourceBrush")]
        FillSelection = 4,
        ManualFilling = 5,
        Offset = 6,
        [Description("LightGreyBrush")]
        Prev = 1000
    }
}
