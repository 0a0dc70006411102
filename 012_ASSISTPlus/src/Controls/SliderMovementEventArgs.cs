using System;
using System.Windows;
using System.Windows.Input;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Event data of a slider drag on a <see cref="StepValueNumericControl"/>; it keeps the mouse or
    /// stylus event that caused it, so the receiver can read the pointer position in its own
    /// coordinates.
    /// </summary>
    public class SliderMovementEventArgs : EventArgs
    {
        private readonly InputEventArgs _inputEventArgs;

        /// <param name="eventType">Start, move or end of the drag.</param>
        /// <param name="inputEventArgs">The <see cref="MouseEventArgs"/> or <see cref="StylusEventArgs"/> of the drag.</param>
        public SliderMovementEventArgs(SliderMovementEventType eventType, InputEventArgs inputEventArgs)
        {
            EventType = eventType;
            _inputEventArgs = inputEventArgs;
        }

        public SliderMovementEventType EventType { get; }

        /// <summary>
        /// Position of the mouse or stylus relative to <paramref name="relativeTo"/>.
        /// </summary>
        public Point GetPositionRelativeTo(UIElement relativeTo)
        {
            if (_inputEventArgs is StylusEventArgs stylusEventArgs)
            {
                return stylusEventArgs.GetPosition(relativeTo);
            }

            return ((MouseEventArgs)_inputEventArgs).GetPosition(relativeTo);
        }
    }
}
