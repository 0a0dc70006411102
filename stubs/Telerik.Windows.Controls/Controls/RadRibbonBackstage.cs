// Stand-in for Telerik UI for WPF: the ribbon backstage and its items, over TabControl and TabItem.
namespace Telerik.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The backstage: a <see cref="TabControl"/> of <see cref="RadRibbonBackstageItem"/>s.
    /// </summary>
    public class RadRibbonBackstage : TabControl
    {
    }

    /// <summary>
    /// A backstage tab; an item with a command runs it on a click instead of being selected.
    /// </summary>
    public class RadRibbonBackstageItem : TabItem
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(RadRibbonBackstageItem));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(RadRibbonBackstageItem));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Command == null)
            {
                base.OnMouseLeftButtonDown(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
