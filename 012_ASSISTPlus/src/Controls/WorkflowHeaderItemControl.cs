/*
 * A clickable step in a workflow header bar, drawn as a polygon arrow and coloured by the state of
 * its command. The template must provide a Polygon part named "frame" and a TextBlock part named
 * "text". OnApplyTemplate draws the shape first, then subscribes to SizeChanged and sets the
 * colours. After that, one shared static callback sends IsSelected changes to UpdateColors and
 * IsFirst, IsLast and GapSize changes to Draw. A mouse click or stylus tap marks the item selected
 * and runs Command with the control itself as the parameter.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ASSIST_Plus.Controls
{
    public sealed class WorkflowHeaderItemControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// The key picks the default style registered for this type, and that style's template
        /// supplies the "frame" and "text" parts.
        /// </summary>
        public WorkflowHeaderItemControl()
        {
            DefaultStyleKey = typeof(WorkflowHeaderItemControl);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// CanExecute(this) decides between the active look and the dimmed inactive look.
        /// Execute(this) receives the control itself as its parameter.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        #region DependencyProperty

        /// <summary>
        /// A change only recolours the item and does not redraw it. This control sets the flag to
        /// true on click or tap and never clears it.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// The property is registered without metadata, so a change to it does not trigger a redraw
        /// or a recolour.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        // Sets the gap size (in px.)
        public int GapSize
        {
            get => (int)GetValue(GapSizeProperty);
            set => SetValue(GapSizeProperty, value);
        }

        // Sets if last element
        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }

        // Sets if first element
        public bool IsFirst
        {
            get => (bool)GetValue(IsFirstProperty);
            set => SetValue(IsFirstProperty, value);
        }

        // Sets the inactive color
        public Color InactiveColor
        {
            get => (Color)GetValue(InactiveColorProperty);
            set => SetValue(InactiveColorProperty, value);
        }

        // Sets the default color
        public Color DefaultColor
        {
            get => (Color)GetValue(DefaultColorProperty);
            set => SetValue(DefaultColorProperty, value);
        }

        // Sets the default foreground color
        public Color ForegroundDefaultColor
        {
            get => (Color)GetValue(ForegroundDefaultColorProperty);
            set => SetValue(ForegroundDefaultColorProperty, value);
        }

        // Sets the hover foreground color
        public Color ForegroundHoverColor
        {
            get => (Color)GetValue(ForegroundHoverColorProperty);
            set => SetValue(ForegroundHoverColorProperty, value);
        }

        // Sets the inactive foreground color
        public Color ForegroundInactiveColor
        {
            get => (Color)GetValue(ForegroundInactiveColorProperty);
            set => SetValue(ForegroundInactiveColorProperty, value);
        }

        // Sets the active foreground color
        public Color ForegroundActiveColor
        {
            get => (Color)GetValue(ForegroundActiveColorProperty);
            set => SetValue(ForegroundActiveColorProperty, value);
        }

        // Sets the hover color
        public Color HoverColor
        {
            get => (Color)GetValue(HoverColorProperty);
            set => SetValue(HoverColorProperty, value);
        }

        // Sets the active color
        public Color ActiveColor
        {
            get => (Color)GetValue(ActiveColorProperty);
            set => SetValue(ActiveColorProperty, value);
        }



        #endregion DependencyProperty

        #endregion Properties

        #region Fields

        private Polygon _frameControl;

        /// <summary>
        /// The part is looked up lazily and cached after the first non-null result. The result is
        /// null before the template is applied or when the template has no part named "frame". A
        /// part with that name that is not a Polygon makes the cast throw.
        /// </summary>
        public Polygon FrameControl
        {
            get
            {
                if (_frameControl == null)
                    _frameControl = (Polygon)GetTemplateChild("frame");

                return _frameControl;
            }
        }

        private TextBlock _textControl;

        /// <summary>
        /// The lookup works like FrameControl but for the "text" part, which must be a TextBlock.
        /// </summary>
        public TextBlock TextControl
        {
            get
            {
                if (_textControl == null)
                    _textControl = (TextBlock)GetTemplateChild("text");

                return _textControl;
            }
        }

        #endregion Fields

        #region DependencyProperties

        /// <summary>
        /// IsLast, IsFirst, GapSize and IsSelected share the PropertyChanged callback, which routes
        /// each change by the property's name.
        /// </summary>
        public static readonly DependencyProperty IsLastProperty = DependencyProperty.Register("IsLast", typeof(bool), typeof(WorkflowHeaderItemControl),
                                new PropertyMetadata(PropertyChanged));

        public static readonly DependencyProperty IsFirstProperty = DependencyProperty.Register("IsFirst", typeof(bool), typeof(WorkflowHeaderItemControl),
                                 new PropertyMetadata(PropertyChanged));

        public static readonly DependencyProperty GapSizeProperty = DependencyProperty.Register("GapSize", typeof(int), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata(50, PropertyChanged));

        /// <summary>
        /// These defaults are read from Application.Current.Resources when the type is first
        /// initialised. Each key must already exist and hold a Color, or the type initialiser
        /// throws. None of the colour properties has a change callback, so setting one later shows
        /// only at the next UpdateColors.
        /// </summary>
        public static readonly DependencyProperty InactiveColorProperty = DependencyProperty.Register("InactiveColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata((Color)Application.Current.Resources["LightestGrey"]));

        public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register("DefaultColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata((Color)Application.Current.Resources["LightGrey"]));

        public static readonly DependencyProperty HoverColorProperty = DependencyProperty.Register("HoverColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata((Color)Application.Current.Resources["GreenLight"]));

        public static readonly DependencyProperty ActiveColorProperty = DependencyProperty.Register("ActiveColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata((Color) Application.Current.Resources["GreenDark"]));

        public static readonly DependencyProperty ForegroundActiveColorProperty = DependencyProperty.Register("ForegroundActiveColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata(Colors.White));

        public static readonly DependencyProperty ForegroundDefaultColorProperty = DependencyProperty.Register("ForegroundDefaultColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                    new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty ForegroundHoverColorProperty = DependencyProperty.Register("ForegroundHoverColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                     new PropertyMetadata((Color)Application.Current.Resources["DarkGrey"]));

        public static readonly DependencyProperty ForegroundInactiveColorProperty = DependencyProperty.Register("ForegroundInactiveColor", typeof(Color), typeof(WorkflowHeaderItemControl),
                                     new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(WorkflowHeaderItemControl));


        /// <summary>
        /// OnCommandChanged moves the CanExecuteChanged subscription from the old command to the
        /// new one.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(WorkflowHeaderItemControl),
            new PropertyMetadata(OnCommandChanged));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(WorkflowHeaderItemControl),
            new PropertyMetadata(PropertyChanged));

        #endregion DependencyProperties

        #region Statics

        private static readonly TimeSpan _colorDuration = TimeSpan.FromSeconds(0);

        #endregion Statics

        #region Events
        /// <summary>
        /// An IsSelected change needs only new colours. Every other property routed here changes
        /// the shape and so redraws it.
        /// </summary>
        public static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs prop)
        {
            if (obj is WorkflowHeaderItemControl d)
            {
                if(prop.Property.Name == "IsSelected")
                {
                    d.UpdateColors();
                    return;
                }
                d.Draw();
            }

        }

        /// <summary>
        /// The base call comes first so that the template parts can be found. ActualWidth and
        /// ActualHeight may still be 0 here, so the SizeChanged subscription is what draws the
        /// shape at its laid-out size.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Draw();

            SizeChanged += WorkflowHeaderItemControl_SizeChanged;

            UpdateColors();
        }

        /// <summary>
        /// IsSelected is set before Execute, so the selection recolour has already happened when
        /// the command runs.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (Command != null && Command?.CanExecute(this) == true)
            {
                IsSelected = true;
                Command.Execute(this);
            }
        }
        /// <summary>
        /// Mouse events promoted from stylus input are marked handled, so a pen tap is processed
        /// once by OnStylusUp instead of a second time by OnMouseDown.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                e.Handled = true;
        }
        /// <summary>
        /// Unlike the mouse path, this marks the item selected whenever it is enabled, even if the
        /// command cannot execute. The event is handled only in that case.
        /// </summary>
        protected override void OnStylusUp(StylusEventArgs e)
        {
            if (IsEnabled)
            {
                IsSelected = true;
                if (Command != null && Command.CanExecute(this))
                {
                    Command.Execute(this);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// IsMouseOver is read-only and has no metadata callback here, so this override is where a
        /// hover change switches the colours.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == "IsMouseOver")
                UpdateColors();
        }

        /// <summary>
        /// Unsubscribing from the old command stops its CanExecuteChanged from recolouring this
        /// item. When the new value is null, the colours stay as they are until the next
        /// UpdateColors.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WorkflowHeaderItemControl header)
            {
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= header.Command_CanExecuteChanged;
                }

                if (e.NewValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += header.Command_CanExecuteChanged;
                    header.UpdateColors();
                }
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Selected takes priority over hover, and hover over default, but only when the command
        /// can execute. For example, a command that can execute with the item unselected and under
        /// the mouse gives HoverColor and ForegroundHoverColor at opacity 1. A null command gives
        /// the inactive colours with the frame at 0.25 opacity and the text at 0.5. New brushes are
        /// created on each call.
        /// </summary>
        private void UpdateColors()
        {
            Color frameColor = Colors.Red;
            Color textColor = Colors.Lime;
             if (Command?.CanExecute(this) == true)
            {
                frameColor = IsSelected ? ActiveColor : IsMouseOver ? HoverColor : DefaultColor;
                textColor = IsSelected ? ForegroundActiveColor : IsMouseOver ? ForegroundHoverColor : ForegroundDefaultColor;
            }
            else
            {
                frameColor = InactiveColor;
                textColor = ForegroundInactiveColor;
            }

            if (FrameControl != null)
            {
                FrameControl.Fill = new SolidColorBrush(frameColor);
                FrameControl.Opacity = Command?.CanExecute(this) == true ? 1 : 0.25;
            }

            if (TextControl != null)
            {
                TextControl.Foreground = new SolidColorBrush(textColor);
                TextControl.Opacity = Command?.CanExecute(this) == true ? 1 : 0.5;
            }
        }

        private void WorkflowHeaderItemControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// The points are rebuilt from scratch on each call. For example, with width 200, height 40
        /// and GapSize 50, a middle item gets (0,0), (150,0), (200,20), (150,40), (0,40) and
        /// (50,20), a right-pointing arrow with a notch on the left. A last item replaces the three
        /// right-hand points with (200,0) and (200,40), and a first item drops (50,20). Nothing is
        /// drawn until the frame part exists.
        /// </summary>
        private void Draw()
        {
            if (FrameControl != null)
            {
                // Drawing is based on the left top corner 
                FrameControl.Points.Clear();
                FrameControl.Points.Add(new Point(0, 0));
                if (IsLast)
                {
                    FrameControl.Points.Add(new Point(ActualWidth, 0));
                    FrameControl.Points.Add(new Point(ActualWidth, ActualHeight));
                }
                else
                {
                    FrameControl.Points.Add(new Point(ActualWidth - GapSize, 0));
                    FrameControl.Points.Add(new Point(ActualWidth, ActualHeight / 2));
                    FrameControl.Points.Add(new Point(ActualWidth - GapSize, ActualHeight));
                }
                FrameControl.Points.Add(new Point(0, ActualHeight));
                if (!IsFirst)
                {
                    FrameControl.Points.Add(new Point(GapSize, ActualHeight / 2));
                }
            }
        }

        #endregion Methods
    }
}
