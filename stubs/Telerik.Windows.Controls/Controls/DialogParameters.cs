// Stand-in for Telerik UI for WPF: the parameters of RadWindow.Confirm.
namespace Telerik.Windows.Controls
{
    using System;
    using System.Windows;

    /// <summary>
    /// What <see cref="RadWindow.Confirm"/> shows, and the handler called when it closes.
    /// </summary>
    public class DialogParameters
    {
        public object Content { get; set; }

        public object Header { get; set; }

        public object OkButtonContent { get; set; }

        public object CancelButtonContent { get; set; }

        public WindowStartupLocation DialogStartupLocation { get; set; }

        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }
}
