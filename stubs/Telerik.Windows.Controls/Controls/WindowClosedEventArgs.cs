// Stand-in for Telerik UI for WPF: the arguments of RadWindow's Closed and PreviewClosed events.
namespace Telerik.Windows.Controls
{
    using System;

    /// <summary>
    /// Arguments of <see cref="RadWindow.Closed"/>.
    /// </summary>
    public class WindowClosedEventArgs : EventArgs
    {
        /// <summary>
        /// The window's DialogResult when it closed.
        /// </summary>
        public bool? DialogResult { get; set; }
    }

    /// <summary>
    /// Arguments of <see cref="RadWindow.PreviewClosed"/>.
    /// </summary>
    public class WindowPreviewClosedEventArgs : EventArgs
    {
        /// <summary>
        /// True keeps the window open.
        /// </summary>
        public bool? Cancel { get; set; }

        public bool? DialogResult { get; set; }
    }
}
