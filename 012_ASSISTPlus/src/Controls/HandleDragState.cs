/*
 * Groups enums for control state: which handle is dragged, which offset axis is edited, the
 * selection mode, and slider movement events and state.
 */
namespace ASSIST_Plus.Controls
{
    public enum HandleDragState
    {
        None,
        StartHeight,
        BottomDistance,
        TipTouchHeight,
        TipTouchSide
    }

    public enum OffsetField
    {
        None,
        X,
        Y,
        Z
    }

    public enum SelectionMode
    {
        /// <summary>
        /// None is -1, so the remaining modes number from 0.
        /// </summary>
        None = -1,
        SourceTarget,
        WellSelection,
        ManualFilling,
        EditMode
    }

    public enum SliderMovementEventType
    {
        Start,
        Moved,
        End
    }

    public enum SliderMovementState
    {
        None,
        Moving
    }
}
