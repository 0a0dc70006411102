/*
 * A Label that can run a bound ICommand on left mouse-button release and shows one of four visual
 * states: Selected, Normal, Disabled or MouseOver. SetVisualState picks the state from the
 * command, its CanExecute result and IsSelected. It runs on construction, on template application,
 * on IsSelected and Command changes, on the command's CanExecuteChanged and on mouse leave. Mouse
 * enter switches to MouseOver only while the command can execute.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;

namespace ASSIST_Plus.Controls
{
    [TemplateVisualState(GroupName = "CommonStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    public class ExtendedLabel : Label
    {
        public static readonly RoutedEvent ClickedEvent =
            EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(EventHandler<MouseButtonEventArgs>), typeof(ExtendedLabel));

        /// <summary>
        /// The change callback moves the CanExecuteChanged subscription from the old command to the
        /// new one.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ExtendedLabel), new PropertyMetadata(CommandChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ExtendedLabel), new PropertyMetadata(IsSelectedChanged));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExtendedLabel));

        public event EventHandler<MouseButtonEventArgs> Clicked;

        private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ExtendedLabel extendedLabel)
                SetVisualState(extendedLabel);
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ExtendedLabel extendedLabel)
            {
                if (e.OldValue != null && e.OldValue is ICommand)
                    (e.OldValue as ICommand).CanExecuteChanged -= extendedLabel.CanExecuteChanged;

                if (e.NewValue != null && e.NewValue is ICommand)
                {
                    (e.NewValue as ICommand).CanExecuteChanged += extendedLabel.CanExecuteChanged;
                    // The state is refreshed here only when a new command is set; assigning null
                    // leaves the current state until the next refresh.
                    SetVisualState(extendedLabel);
                }
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ExtendedLabel()
        {
            DefaultStyleKey = typeof(ExtendedLabel);

            //callback for the visual state
            SetVisualState(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The constructor call runs before any template exists, so the state is applied again
            // once the template's states are available.
            SetVisualState(this);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Without a command, or while it cannot execute, hovering leaves the current state
            // unchanged.
            if (Command != null && Command.CanExecute(CommandParameter))
                VisualStateManager.GoToState(this, "MouseOver", true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            SetVisualState(this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // The command runs only if CanExecute allows it, but Clicked is raised either way.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            if (Clicked != null)
                Clicked(this, e);
        }

        public void CanExecuteChanged(object sender, EventArgs e)
        {
            SetVisualState(this);
        }

        /// <summary>
        /// With a command that cannot execute, a selected label shows Selected and an unselected
        /// one Disabled. Without any command, an unselected label also shows Disabled, so Normal
        /// appears only when the command can execute and the label is not selected.
        /// </summary>
        public static void SetVisualState(ExtendedLabel label)
        {
            if (label.Command != null)
            {
                //only handle command disabled and selected!
                if (!label.Command.CanExecute(label.CommandParameter))
                {
                    if (!label.IsSelected)
                        VisualStateManager.GoToState(label, "Disabled", true);
                    //if selecetd use selected state
                    else
                        VisualStateManager.GoToState(label, "Selected", true);
                }
                else
                {
                    if (label.IsSelected)
                        VisualStateManager.GoToState(label, "Selected", true);
                    else
                        VisualStateManager.GoToState(label, "Normal", true);
                }
            }
            else
            {
                if (label.IsSelected)
                    VisualStateManager.GoToState(label, "Selected", true);
                else
                    VisualStateManager.GoToState(label, "Disabled", true);
            }
        }
    }
}
