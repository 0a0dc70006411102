// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop): the arguments of the drag and drop events.
namespace Telerik.Windows.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Arguments of DragInitialize: the handler puts the data, the visual and the allowed effects
    /// of the drag here. The drag visual is kept; WPF's own drag cursor is shown.
    /// </summary>
    public class DragInitializeEventArgs : EventArgs
    {
        internal DragInitializeEventArgs(Point relativeStartPoint)
        {
            RelativeStartPoint = relativeStartPoint;
        }

        public object Data { get; set; }

        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        /// <summary>
        /// Where the mouse was pressed, relative to the element the drag starts from.
        /// </summary>
        public Point RelativeStartPoint { get; }

        public DragDropEffects AllowedEffects { get; set; }
    }

    /// <summary>
    /// Arguments of Drop and DragOver, over WPF's <see cref="System.Windows.DragEventArgs"/>.
    /// </summary>
    public class DragEventArgs : EventArgs
    {
        private readonly System.Windows.DragEventArgs _args;

        internal DragEventArgs(System.Windows.DragEventArgs args)
        {
            _args = args;
        }

        public object Data
        {
            get { return _args.Data; }
        }

        public DragDropEffects Effects
        {
            get { return _args.Effects; }
            set { _args.Effects = value; }
        }

        public bool Handled
        {
            get { return _args.Handled; }
            set { _args.Handled = value; }
        }

        public object OriginalSource
        {
            get { return _args.OriginalSource; }
        }

        public Point GetPosition(IInputElement relativeTo)
        {
            return _args.GetPosition(relativeTo);
        }
    }

    /// <summary>
    /// Arguments of GiveFeedback, over WPF's <see cref="System.Windows.GiveFeedbackEventArgs"/>.
    /// </summary>
    public class GiveFeedbackEventArgs : EventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs _args;

        internal GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs args)
        {
            _args = args;
        }

        /// <summary>
        /// The element the drag started from.
        /// </summary>
        public object Source
        {
            get { return _args.Source; }
        }

        public DragDropEffects Effects
        {
            get { return _args.Effects; }
        }

        public bool Handled
        {
            get { return _args.Handled; }
            set { _args.Handled = value; }
        }

        /// <summary>
        /// Shows the cursor instead of the default drag cursors.
        /// </summary>
        public void SetCursor(Cursor cursor)
        {
            _args.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }
    }
}
