/*
 * Abstract WPF control that draws pipetting-height graphics onto canvases and turns pointer drags
 * on those graphics into stepped numeric values. The graphics include lines, arrows, liquid
 * rectangles, info text and near-invisible drag handles. Derived classes supply the drawing
 * (CreateInfos), the value read/write for a dragged handle (GetDragValue/SetDragValue) and the
 * handle styling (UpdateDragHandleStyles). The base class decides when to redraw: on load, on a
 * new step, on resize, or on a TipTravel value change. A drag runs in a fixed order. A handle's
 * mouse or stylus down records _dragIsTop, _dragIsHSlide, _dragControl and _dragOffset and
 * captures the mouse. The control's MouseMove then maps each pointer position to a value, and the
 * button or stylus up resets the shared drag fields. SetCurrentSection fills the range tuples that
 * ElementBottom, ElementHeight and the BottomDistance properties expose.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.FillingState;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Implements INotifyPropertyChanged alongside dependency properties, so both WPF bindings and
    /// code reading PropertyChanged see changes made through the CLR setters.
    /// </summary>
    public abstract class StepValueHeightsBase : UserControl, IDisposable, IExtendedLifecycle, INotifyPropertyChanged
    {
        #region DependencyProperties
        /// <summary>
        /// Define the Step for the Dependency Property
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.Register(nameof(CurrentStep), typeof(Step), typeof(StepValueHeightsBase), new PropertyMetadata(OnStepChanged));

        /// <summary>
        /// Granularity of dragged values: TouchMouseMove rounds each computed value to the nearest
        /// multiple of DragStep.
        /// </summary>
        public static readonly DependencyProperty DragStepProperty =
            DependencyProperty.Register(nameof(DragStep), typeof(double), typeof(StepValueHeightsBase));

        public static readonly DependencyProperty DeckSectionStepGroupProperty =
            DependencyProperty.Register(nameof(DeckSectionStepGroup), typeof(StepAttributeGroup), typeof(StepValueHeightsBase));

        /// <summary>
        /// The change callback moves the TipTravel value subscription from the old group to the new
        /// one.
        /// </summary>
        public static readonly DependencyProperty ValueStepGroupProperty =
            DependencyProperty.Register(nameof(ValueStepGroup), typeof(StepAttributeGroup), typeof(StepValueHeightsBase), new PropertyMetadata(OnValueStepChanged));
        #endregion

        #region Properties

        /// <summary>
        /// Size in pixels of a drag handle's hit area across its line; AddLineWithDragHandle
        /// centres the handle by shifting it half of this (15) back.
        /// </summary>
        protected const int HANDLE_THICKNESS = 30;
        /// <summary>
        /// Z-order layers: liquid rectangles (0) sit behind lines (1), which sit behind info text
        /// and controls (2).
        /// </summary>
        protected const int ZINDEX_WATERLINE = 0;
        protected const int ZINDEX_LINE = 1;
        protected const int ZINDEX_INFOTEXT = 2;

        public Step CurrentStep
        {
            get => (Step)GetValue(CurrentStepProperty);
            // WPF bindings write through SetValue directly and skip this setter, so
            // PropertyChanged fires here only when code assigns the property; the equality check
            // avoids redundant notifications.
            set
            {
                if (Equals(CurrentStep, value)) return;
                SetValue(CurrentStepProperty, value);
                OnPropertyChanged(nameof(CurrentStep));
            }
        }

        public double DragStep
        {
            get => (double)GetValue(DragStepProperty);
            set
            {
                if (DragStep == value) return;
                SetValue(DragStepProperty, value);
                OnPropertyChanged(nameof(DragStep));
            }
        }

        public StepAttributeGroup DeckSectionStepGroup
        {
            get => GetValue(DeckSectionStepGroupProperty) as StepAttributeGroup;
            set
            {
                if (Equals(DeckSectionStepGroup, value)) return;
                SetValue(DeckSectionStepGroupProperty, value);
                OnPropertyChanged(nameof(DeckSectionStepGroup));
            }
        }

        public StepAttributeGroup ValueStepGroup
        {
            get => GetValue(ValueStepGroupProperty) as StepAttributeGroup;
            set
            {
                if (Equals(ValueStepGroup, value)) return;
                SetValue(ValueStepGroupProperty, value);
                OnPropertyChanged(nameof(ValueStepGroup));
            }
        }

        private Section _currentSection;
        /// <summary>
        /// Changing the section also changes what the element size properties report, so their
        /// change notifications are raised together with this one.
        /// </summary>
        public Section CurrentSection
        {
            get => _currentSection;
            set
            {
                if (Equals(_currentSection, value)) return;
                _currentSection = value;
                OnPropertyChanged(nameof(ElementBottom));
                OnPropertyChanged(nameof(ElementHeight));
                OnPropertyChanged(nameof(ElementWidth));
                OnPropertyChanged(nameof(CurrentSection));
            }
        }

        private IDeckContent _selectedDeckContentElement;
        public IDeckContent SelectedDeckContentElement
        {
            get => _selectedDeckContentElement;
            // No equality check: every assignment, even of the same element, re-raises the
            // notifications for the three size properties.
            set
            {
                _selectedDeckContentElement = value;
                OnPropertyChanged(nameof(ElementBottom));
                OnPropertyChanged(nameof(ElementHeight));
                OnPropertyChanged(nameof(ElementWidth));
                OnPropertyChanged(nameof(SelectedDeckContentElement));
            }
        }

        /// <summary>
        /// Item2 of the range that SetCurrentSection obtains from
        /// HeightCalculationHelper.GetElementRange; it stays unchanged while no section is set.
        /// </summary>
        public virtual int ElementHeight => _elementRangeValues.Item2;

        /// <summary>
        /// Item1 of the same element range tuple.
        /// </summary>
        public virtual int ElementBottom => _elementRangeValues.Item1;

        public double ElementWidth
        {
            get
            {
                // Width in drawing units: half the well measure plus a fixed 100. Integer division
                // applies, so 80 and 81 both give 140.
                var wells = 0;

                // Portrait reservoirs are measured by well length; other content by well size, or
                // 0 when none is selected.
                if (SelectedDeckContentElement is Reservoir res && (res.Wells.WellInformations?.FirstOrDefault()?.Orientation ?? 0) == ASSIST_Plus.Library.Labware.Deck.Orientation.Portrait)
                {
                    wells = res.Wells.Length;
                }
                else
                    wells = SelectedDeckContentElement?.Wells?.Size ?? 0;

                return (wells / 2) + 100;
            }
        }

        /// <summary>
        /// Max and min come from GetBottomDistanceRange in SetCurrentSection; until then both are
        /// 0.
        /// </summary>
        public int BottomDistanceMax => _bottomDistanceRangeValues.Item2;

        public int BottomDistanceMin => _bottomDistanceRangeValues.Item1;

        private ICommand _resizedCommand;
        public ICommand ResizedCommand
        {
            get => _resizedCommand;
            set
            {
                if (Equals(_resizedCommand, value)) return;
                _resizedCommand = value;
                OnPropertyChanged(nameof(ResizedCommand));
            }
        }

        private HandleDragState _dragState;
        public HandleDragState DragState
        {
            get => _dragState;
            set
            {
                if (_dragState == value) return;
                _dragState = value;
                OnPropertyChanged(nameof(DragState));
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// When true, TipTravel value changes do not trigger CreateInfos; derived classes can set
        /// it while they write values themselves.
        /// </summary>
        protected bool _supressRedraw = false;
        /// <summary>
        /// True from a handle press until release; the control's MouseMove only forwards positions
        /// while it is set.
        /// </summary>
        protected bool _isDragging = false;

        /// <summary>
        /// The handle element currently being dragged; it is passed as the sender to SetDragValue
        /// so the derived class knows which value to change.
        /// </summary>
        protected FrameworkElement _dragControl = null;
        /// <summary>
        /// TouchMouseDown and TouchMouseMove read this viewbox's size and translate pointer points
        /// into it, so it must be non-null whenever a drag runs.
        /// </summary>
        protected Viewbox _viewbox = null;

        protected abstract void UpdateDragHandleStyles();

        /// <summary>
        /// True for handles that slide horizontally. It selects the X axis, half the viewbox width
        /// as range, and ElementWidth as the section size.
        /// </summary>
        protected bool _dragIsHSlide = false;
        /// <summary>
        /// False for bottom-based handles; their values are mirrored as scale minus value, in both
        /// the press and move mappings.
        /// </summary>
        protected bool _dragIsTop;

        /// <summary>
        /// Distance from the pointer to the handle's own position at press time, subtracted on
        /// every move so the handle does not jump to the pointer.
        /// </summary>
        protected Point _dragOffset = new Point();

        protected StepAttributeGroup _lastStepGroup = null;
        protected FillingState _lastFillingState = null;

        /// <summary>
        /// Item1 is the element bottom and Item2 the element height, as exposed by ElementBottom
        /// and ElementHeight.
        /// </summary>
        protected (int, int) _elementRangeValues;

        private (int, int) _bottomDistanceRangeValues;
        #endregion

        #region Initialization
        public StepValueHeightsBase()
        {
            // Loaded triggers the same update path as a new CurrentStep, so values are drawn once
            // the control is in the tree.
            this.Loaded += StepValueHeightsControl_Loaded;
            ResizedCommand = new RelayCommand(OnResized);

            this.MouseMove += (sender, e) =>
            {
                // Movement reaches this control even outside the handle because the handle's press
                // captures the mouse to this control.
                if (_isDragging)
                {
                    // if Mouse is not pressed, terminate dragging 
                    // (solves the problem when mouse hover outside the window and left button is released and no mouseup event fires)
                    if (e.StylusDevice != null || e.LeftButton == MouseButtonState.Pressed)
                    {
                        StepValueHeightsControl_TouchMouseMove(_dragControl, e.GetPosition(this));
                    }
                    else
                    {
                        _isDragging = false;
                    }
                }
            };
            this.StylusMove += (sender, e) =>
            {
            };
            this.MouseLeftButtonUp += (sender, e) =>
            {
                // Ends any drag and releases capture on every left-button release, whether or not
                // a drag was active.
                StepValueHeightsControl_TouchMouseUp(sender);
                Mouse.Capture(null);
            };
            // Stylus release takes the same path as mouse release, because stylus presses also
            // start drags through StylusDown.
            this.StylusUp += (sender, e) =>
            {
                StepValueHeightsControl_TouchMouseUp(sender);
                Mouse.Capture(null);
            };
        }
        #endregion

        #region Event Handlers
        private void StepValueChanged(object sender, StepValueChangedEventArgs e)
        {
            // Only TipTravel value changes are subscribed, via OnValueStepChanged; each one
            // redraws unless redraws are suppressed.
            if (!_supressRedraw)
            {
                CreateInfos();
            }
        }

        internal virtual void StepValueHeightsControl_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_Start);
            // Redraws only when a deck section group and a step are set and the step contains this
            // control's value group; otherwise it does nothing.
            if (DeckSectionStepGroup != null && CurrentStep != null && CurrentStep.ValueGroups.Contains(ValueStepGroup))
                UpdateValues();
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_End);
        }

        /// <summary>
        /// Starts a drag. It records the drag state and computes where the dragged value currently
        /// sits on the viewbox, using the inverse of TouchMouseMove's mapping. It then stores the
        /// pointer's offset from that spot.
        /// </summary>
        protected void StepValueHeightsControl_TouchMouseDown(object sender, Point position, Viewbox viewbox, HandleDragState dragState)
        {
            DragState = dragState;

            _isDragging = true;

            // Moves keyboard focus to a template checkbox named focusControl when one exists.
            CheckBox chkFocus = this.GetTemplateChild("focusControl") as CheckBox;
            if (chkFocus != null)
                chkFocus.Focus();

            Point pointerPosition = this.TranslatePoint(position, _viewbox);

            // Horizontal handles use half the viewbox width because their zero lies at the centre;
            // vertical ones use the full height with zero at the top.
            var valueRange = _dragIsHSlide ? _viewbox.ActualWidth / 2 : _viewbox.ActualHeight;

            var vWellSectionSize = _dragIsHSlide ? this.ElementWidth : this.ElementHeight - CurrentSection.Depth;
            // Value units per section: a section size of 140 gives scale 1.4, so the full value
            // range maps onto valueRange pixels.
            var scale = vWellSectionSize / 100;


            var currentValue = (double)GetDragValue(sender);

            if (!_dragIsTop)
            {
                currentValue = scale - currentValue;
            }
            var zeroPosition = GetZeroPosition(valueRange);
            // Worked example for a horizontal handle: valueRange 200, zero 200, value 0.7, scale
            // 1.4. That gives 0.7/1.4*200+200 = 300 pixels.
            var handlePosition = (currentValue / scale) * valueRange + zeroPosition;

            // Both coordinates get the same number because TouchMouseMove reads only the offset
            // component on the drag axis.
            var handleMiddle = new Point(handlePosition, handlePosition);


            _dragOffset = new Point(pointerPosition.X - handleMiddle.X, pointerPosition.Y - handleMiddle.Y);

            // The derived class restyles handles, typically through HightlightDragHandle and
            // VanishDragHandle according to DragState.
            UpdateDragHandleStyles();
        }

        /// <summary>
        /// Marks the active handle: full opacity and bold text. Null elements and a null text are
        /// skipped.
        /// </summary>
        protected void HightlightDragHandle(List<FrameworkElement> elements, TextBlock text)
        {
            if (!elements.IsNullOrEmpty())
                elements.Where(e => e != null).ForEach(e => e.Opacity = 1);
            if (text != null)
                text.FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// Dims inactive handles to half opacity, the same 0.5 that AddLine gives lines of another
        /// drag state.
        /// </summary>
        protected void VanishDragHandle(List<FrameworkElement> elements, TextBlock text)
        {
            if (!elements.IsNullOrEmpty())
                elements.Where(e => e != null).ForEach(e => e.Opacity = 0.5);
            if (text != null)
                text.FontWeight = FontWeights.Normal;
        }
        /// <summary>
        /// Restores full opacity and normal weight, the state used when no drag is active.
        /// </summary>
        protected void ResetDragHandle(List<FrameworkElement> elements, TextBlock text)
        {
            if (!elements.IsNullOrEmpty())
                elements.Where(e => e != null).ForEach(e => e.Opacity = 1);
            if (text != null)
                text.FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Maps the pointer to a value and passes it to SetDragValue. Example, horizontal: viewbox
        /// width 400 gives valueRange 200 and zero 200, and scale is 1.4. A pointer at X 300 gives
        /// (300-200)/200*1.4 = 0.7. A bottom handle mirrors this to 1.4-0.7 = 0.7. With DragStep
        /// 0.5 the rounding gives 0.5.
        /// </summary>
        protected void StepValueHeightsControl_TouchMouseMove(object sender, Point position)
        {
            if (_isDragging)
            {
                Point pointerPosition = this.TranslatePoint(position, _viewbox);

                pointerPosition = new Point(pointerPosition.X - _dragOffset.X, pointerPosition.Y - _dragOffset.Y);

                double valueRange = _dragIsHSlide ? _viewbox.ActualWidth / 2 : _viewbox.ActualHeight;

                var zeroPosition = GetZeroPosition(valueRange);

                var viewboxPosition = _dragIsHSlide ? pointerPosition.X : pointerPosition.Y;

                var vWellSectionSize = _dragIsHSlide ? this.ElementWidth : this.ElementHeight - CurrentSection.Depth;
                var scale = vWellSectionSize / 100;

                // A zero range happens before the viewbox has a size; no value is written then.
                if (valueRange != 0)
                {
                    var calculatedValue = (viewboxPosition - zeroPosition) / valueRange * scale;

                    if (!_dragIsTop)
                    {
                        calculatedValue = scale - calculatedValue;
                    }

                    // Sign of the value (1 for zero). Adding half a step in that direction and
                    // cutting off the remainder rounds half away from zero: 0.7 becomes 0.95 and
                    // then 0.5, and -0.7 becomes -0.5.
                    double mul = calculatedValue == 0 ? 1 : Math.Abs(calculatedValue) / calculatedValue;

                    calculatedValue += DragStep / 2 * mul;
                    calculatedValue -= calculatedValue % DragStep;

                    SetDragValue(sender, calculatedValue);
                }
            }
        }

        /// <summary>
        /// Resets every drag field, so the next press must set _dragIsTop, _dragIsHSlide and
        /// _dragControl again through AddHandleEvents.
        /// </summary>
        protected void StepValueHeightsControl_TouchMouseUp(object sender)
        {
            DragState = HandleDragState.None;

            _isDragging = false;
            _dragIsHSlide = false;
            _dragIsTop = false;
            _dragControl = null;

            UpdateDragHandleStyles();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// A stylus press also raises promoted mouse events. Marking them handled stops the
        /// MouseLeftButtonDown handler, so only StylusDown starts the drag and it does not start
        /// twice.
        /// </summary>
        private void FEl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
        }

        private void OnResized(object obj)
        {
            // Redraws only for size-change arguments; any other parameter passed to ResizedCommand
            // is ignored.
            if (obj is SizeChangedEventArgs)
                CreateInfos();
        }
        #endregion

        #region Abstracts
        /// <summary>
        /// Draws or refreshes all graphics; it is called on load, on resize and on TipTravel
        /// changes.
        /// </summary>
        protected abstract void CreateInfos();

        /// <summary>
        /// Receives the handle element as sender and the value already rounded to DragStep.
        /// </summary>
        protected abstract void SetDragValue(object sender, object newValue);

        /// <summary>
        /// Must return a value convertible to double, because TouchMouseDown casts the result
        /// directly.
        /// </summary>
        protected abstract object GetDragValue(object sender);

        protected abstract void SaveValue();

        #endregion

        #region DependencyChanged
        private static void OnStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a non-null new step runs the load logic; clearing the step, as Dispose does,
            // triggers nothing.
            if (d is StepValueHeightsBase led && e.NewValue is Step)
            {
                led.StepValueHeightsControl_Loaded(null, null);
            }
        }

        /// <summary>
        /// Moves the subscription to the new group so changes in the old group no longer redraw
        /// this control or keep a reference to it. Only TipTravel value changes trigger a
        /// redraw.
        /// </summary>
        private static void OnValueStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueHeightsBase led)
            {
                // Remove the old handler...
                if (e.OldValue != null)
                {
                    if (e.OldValue is StepAttributeGroup oldSelection)
                    {
                        var valItem = oldSelection.GetValueItem(StepAttributeValueTypes.TipTravel);
                        if (valItem != null)
                        {
                            valItem.StepValueChanged -= led.StepValueChanged;
                        }
                    }
                }

                // Add the new handler...
                if (e.NewValue != null)
                {
                    if (e.NewValue is StepAttributeGroup newSelection)
                    {
                        var valItem = newSelection.GetValueItem(StepAttributeValueTypes.TipTravel);
                        if (valItem != null)
                        {
                            valItem.StepValueChanged += led.StepValueChanged;
                        }
                    }
                }
            }
        }
        #endregion

        #region Draw Operations
        /// <summary>
        /// Adds an arrow to a canvas.
        /// </summary>
        /// <param name="canvas">The canvas where the arrow gets added.</param>
        /// <param name="name">Name of the arrow to be created.</param>
        /// <param name="xMid">X coordinate of the end of the arrow.</param>
        /// <param name="yMid">Y coordinate of the end of the arrow.</param>
        /// <param name="vertical">If set to <c>true</c> the arrow is vertical.</param>
        /// <param name="mirrored">If set to <c>true</c> the arrow is mirrored.</param>
        /// <param name="dragState">The drag state of the added handle.</param>
        /// <param name="fromTop">If set to <c>true</c> starts drawing from the top of the canvas (orientation).</param>
        protected void AddArrow(Canvas canvas, string name, double xMid, double yMid, bool vertical, bool mirrored, HandleDragState dragState, bool fromTop = true)
        {
            // Length in pixels of each arrow wing. Example: vertical, not mirrored, tip (50,100)
            // gives lines (45,95)-(50,100) and (50,100)-(55,95).
            int thickness = 5;

            double xStart = 0;
            double xEnd = 0;

            double yStart = 0;
            double yEnd = 0;

            if (vertical)
            {
                xStart = xMid - thickness;
                yStart = yMid + ((mirrored ? 1 : -1) * thickness);

                xEnd = xMid + thickness;
                yEnd = yMid + ((mirrored ? 1 : -1) * thickness);
            }
            else
            {
                xStart = xMid + ((mirrored ? 1 : -1) * thickness);
                yStart = yMid - thickness;

                xEnd = xMid + ((mirrored ? 1 : -1) * thickness);
                yEnd = yMid + thickness;
            }

            // The _0/_1 suffixes give each wing its own name, so AddLine finds and moves both
            // lines on a redraw instead of adding new ones.
            AddLine(canvas, name != null ? name + "_0" : null, xStart, yStart, xMid, yMid, dragState, fromTop);
            AddLine(canvas, name != null ? name + "_1" : null, xMid, yMid, xEnd, yEnd, dragState, fromTop);
        }

        /// <summary>
        /// Adds the mouse-events to a "drag-handle" control
        /// </summary>
        /// <param name="canvas">The canvas for with the handle will be added</param>
        /// <param name="handle">The FrameworkElement </param>
        /// <param name="dragState">The drag state of the added handle.</param>
        /// <param name="isTop">If set to <c>true</c> this handle sits on top of the container</param>
        protected void AddHandleEvents(Canvas canvas, FrameworkElement handle, HandleDragState dragState, bool isTop = false, bool isHSlide = false, bool textOnly = false)
        {
            // Finds the handle's viewbox by naming convention: the canvas name with infoCanvas
            // replaced by sideView_Viewbox.
            Viewbox viewbox = this.GetTemplateChild(canvas.Name.Replace("infoCanvas", "sideView_Viewbox")) as Viewbox;

            // Each call adds new handlers, so a handle must be wired only once;
            // AddLineWithDragHandle's newCreated flag lets callers tell fresh handles from reused
            // ones.
            handle.PreviewMouseLeftButtonDown += FEl_PreviewMouseLeftButtonDown;

            handle.MouseLeftButtonDown += (o, e) =>
            {
                _dragIsTop = isTop;
                _dragIsHSlide = isHSlide;
                _dragControl = o as FrameworkElement;
                StepValueHeightsControl_TouchMouseDown(o, e.GetPosition(this), viewbox, dragState);
                // Capture routes later mouse moves and the release to this control's handlers even
                // when the pointer leaves the handle.
                Mouse.Capture(this);
            };
            handle.StylusDown += (o, e) =>
            {
                _dragIsTop = isTop;
                _dragIsHSlide = isHSlide;
                _dragControl = o as FrameworkElement;
                StepValueHeightsControl_TouchMouseDown(o, e.GetPosition(this), viewbox, dragState);
                Mouse.Capture(this);
            };
        }

        /// <summary>
        /// Adds a textinfo to the information area.
        /// </summary>
        /// <param name="canvas">The canvas on which the text gets drawn.</param>
        /// <param name="text">The text to be displayed.</param>
        /// <param name="x">The x coordinate to set the text.</param>
        /// <param name="y">The y coordinate to set the text.</param>
        /// <param name="isRight">if set to <c>true</c> the x coordinate the text will be aligned right.</param>
        /// <param name="isTop">if set to <c>true</c> the y coordinate the text will be aligned top.</param>
        protected void AddInfoText(Canvas canvas, string text, double x, double y, string controlName, bool isRight = false, bool isTop = false, bool isHSlide = false, bool textOnly = false)
        {
            TextBlock txt = new TextBlock();
            // controlName must name an element in the template even when textOnly is true, because
            // ctr.Parent is read before the branch. A control wrapped in a ContentControl is
            // positioned through that wrapper.
            FrameworkElement ctr = Template.FindName(controlName, this) as FrameworkElement;
            if (ctr.Parent is ContentControl)
                ctr = ctr.Parent as FrameworkElement;

            if (textOnly)
            {
                // Text-only mode adds a new TextBlock on every call and never looks up an earlier
                // one.
                txt.Text = text;
                txt.Foreground = Brushes.Black;
                txt.FontSize = Telerik.Windows.Controls.Windows8TouchPalette.Palette.FontSize;
                Panel.SetZIndex(txt, ZINDEX_INFOTEXT);
                if (isTop)
                {
                    // Top alignment puts the text's top one font height plus 2 pixels above y, so
                    // the text sits just above the y line.
                    Canvas.SetTop(txt, y - txt.FontSize - 2);
                }
                else
                {
                    // Bottom alignment lifts the text 2 pixels above the y distance from the
                    // canvas bottom.
                    Canvas.SetBottom(txt, y + 2);
                }

                if (isRight)
                {
                    Canvas.SetRight(txt, x);
                }
                else
                {
                    Canvas.SetLeft(txt, x);
                }
                canvas.Children.Add(txt);
            }
            else
            {
                // The template control is moved in place rather than added. Here the unused
                // TextBlock only supplies a default font size for top alignment.
                Panel.SetZIndex(ctr, ZINDEX_INFOTEXT);
                if (isTop)
                {
                    Canvas.SetTop(ctr, y - txt.FontSize);
                }
                else
                {
                    Canvas.SetBottom(ctr, y);
                }

                if (isRight)
                {
                    Canvas.SetRight(ctr, x);
                }
                else
                {
                    Canvas.SetLeft(ctr, x);
                }
            }
        }

        /// <summary>
        /// Adds a line to a canvas.
        /// </summary>
        /// <param name="canvas">The canvas on which the line gets drawn.</param>
        /// <param name="x">The startpoint of the x coordinate.</param>
        /// <param name="y">The startpoint of the y coordinate.</param>
        /// <param name="xEnd">The endpoint of the x coordinate.</param>
        /// <param name="yEnd">The endpoint of the y coordinate.</param>
        /// <param name="dragState">The drag state.</param>
        /// <param name="fromTop">if set to <c>true</c> it starts drawing the line from the top (orientation).</param>
        /// <param name="dashed">if set to <c>true</c> the line gets drawn dashed.</param>
        /// <param name="dashedBlack">if set to <c>true</c> the dashed line drawn as black otherwise it's drawn in primary color.</param>
        protected void AddLine(Canvas canvas, string name, double x, double y, double xEnd, double yEnd, HandleDragState dragState, bool fromTop = false, bool dashed = false, bool dashedBlack = false, double scale = 1)
        {
            // Nothing is drawn before layout has given the canvas a height, because y values
            // measured from the bottom depend on it.
            if (canvas.ActualHeight > 0)
            {
                Line line = null;
                // Named lines are reused across redraws; unnamed lines are added anew on every
                // call.
                if (!string.IsNullOrEmpty(name))
                    line = canvas.FindChild<Line>(name);

                if (line == null)
                {
                    // Not hit-test visible, so lines never intercept presses meant for the drag
                    // handles drawn over them.
                    line = new Line
                    {
                        IsHitTestVisible = false,
                        Fill = FindResource("AccentColorBrush") as SolidColorBrush,
                        Stroke = FindResource("AccentColorBrush") as SolidColorBrush,
                        StrokeThickness = 1,
                        Opacity = ((DragState == dragState || DragState == HandleDragState.None || dragState == HandleDragState.None) ? 1 : 0.5)
                    };

                    if (!string.IsNullOrEmpty(name))
                        line.Name = name;

                    // Dash and colour settings apply only when a line is created; a reused line
                    // keeps its first style.
                    if (dashed)
                    {
                        line.StrokeDashArray = new DoubleCollection { 2 * scale };
                        if (dashedBlack)
                        {
                            line.StrokeThickness = 0.5 * scale;
                            line.Fill = FindResource("DarkGreyBrush") as SolidColorBrush;
                            line.Stroke = FindResource("DarkGreyBrush") as SolidColorBrush;
                        }
                    }

                    Panel.SetZIndex(line, ZINDEX_LINE);

                    canvas.Children.Add(line);
                }
                else
                {
                    // A reused line updates only its opacity and, below, its coordinates.
                    line.Opacity = ((DragState == dragState || DragState == HandleDragState.None || dragState == HandleDragState.None) ? 1 : 0.5);
                }

                line.X1 = x;
                line.X2 = xEnd;
                // With fromTop false, y is a distance from the bottom: canvas height 300 and y 40
                // give Y1 = 260.
                line.Y1 = fromTop ? y : canvas.ActualHeight - y;
                line.Y2 = fromTop ? yEnd : canvas.ActualHeight - yEnd;
            }
        }

        /// <summary>
        /// Adds a line and a draghandle matching with it to a canvas.
        /// </summary>
        /// <param name="canvas">The canvas on which the things gets drawn.</param>
        /// <param name="x">The startpoint of the x coordinate.</param>
        /// <param name="y">The startpoint of the y coordinate.</param>
        /// <param name="xEnd">The endpoint of the x coordinate.</param>
        /// <param name="yEnd">The endpoint of the y coordinate.</param>
        /// <param name="dragState">The drag state.</param>
        /// <param name="fromTop">if set to <c>true</c> it starts drawing from the top (orientation).</param>
        /// <param name="dashed">if set to <c>true</c> the line will be drawn dashed.</param>
        /// <param name="dashedBlack">if set to <c>true</c> the dashed line will be black otherwise it will be primary color.</param>
        /// <param name="isHSlide">if set to <c>true</c> the line will be moveable only horizontal.</param>
        protected (Rectangle handle, bool dragHandle) AddLineWithDragHandle(Canvas canvas, string name, double x, double y, double xEnd, double yEnd, HandleDragState dragState, bool fromTop = false, bool dashed = false, bool dashedBlack = false, double scale = 1, bool isHSlide = false)
        {
            // A name controls both reuse and naming. Without one, each call adds an unnamed line
            // and a new handle rectangle.
            bool createLine = !string.IsNullOrEmpty(name);

            var lineName = createLine ? name + "_Line" : null;
            var handleNmae = createLine ? name + "_Handle" : null;

            AddLine(canvas, lineName, x, y, xEnd, yEnd, dragState, fromTop, dashed, dashedBlack, scale);

            Rectangle rectangle = null;
            bool newCreated = true;

            if (createLine)
                rectangle = canvas.FindChild<Rectangle>(handleNmae);

            if (rectangle == null)
            {
                // The fill makes the whole rectangle hit-testable, while the near-zero opacity
                // keeps it effectively invisible.
                rectangle = new Rectangle()
                {
                    Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0)),
                    Cursor = Cursors.Hand,
                    VerticalAlignment = VerticalAlignment.Top,
                    Opacity = 0.0001,
                };

                if (createLine)
                    rectangle.Name = handleNmae;

                canvas.Children.Add(rectangle);
            }
            else
            {
                newCreated = false;
            }

            var virtualX = x;
            // The same bottom-to-top flip as in AddLine, so the handle lies over its line.
            var virtualY = fromTop ? y : canvas.ActualHeight - y;

            // The handle is centred across the line: a vertical-slide handle at y 260 gets its top
            // at 260-15 = 245 and is 30 high.
            if (isHSlide)
                virtualX -= HANDLE_THICKNESS / 2;
            else
                virtualY -= HANDLE_THICKNESS / 2;

            // Horizontal-slide handles are 30 wide and span the line's height; vertical-slide
            // handles span the line's width and are 30 high.
            rectangle.Width = isHSlide ? HANDLE_THICKNESS : xEnd - x;
            rectangle.Height = isHSlide ? yEnd - y : HANDLE_THICKNESS;

            rectangle.Margin = new Thickness(virtualX, virtualY, 0, 0);

            // newCreated is false when a named handle was found and only resized and moved.
            return (rectangle, newCreated);
        }

        /// <summary>
        /// Adds the waterlines to a canvas.
        /// </summary>
        /// <param name="canvas">The canvas given for the waterlines.</param>
        /// <param name="water1">The height of the left waterline.</param>
        /// <param name="water2">The height of the right waterline.</param>
        /// <param name="width">The width of each waterline.</param>
        protected void AddWaterLines(Canvas canvas, double water1, double water2, double width)
        {
            // Removes every Rectangle and Line on the canvas first, including handles and lines
            // from AddLine, so lines must be drawn after this call.
            if (canvas != null)
            {
                var toRemove = new List<UIElement>();
                foreach (var child in canvas.Children)
                {
                    if (child is Rectangle || child is Line)
                        toRemove.Add(child as UIElement);
                }
                toRemove.ForEach(o => canvas.Children.Remove(o));

                double infoCanvasWidth = canvas.ActualWidth;

                var liquidRectangle = new Rectangle()
                {
                    Width = width,
                    Height = water1,
                    Fill = FindResource("LiquidDarkBrush") as SolidColorBrush,
                };

                Panel.SetZIndex(liquidRectangle, ZINDEX_WATERLINE);
                Canvas.SetBottom(liquidRectangle, 0);
                // The two liquid columns meet at the canvas centre: the first ends at the centre
                // from the right, the second starts there.
                Canvas.SetRight(liquidRectangle, infoCanvasWidth / 2);

                // Inserted at index 0 and on the lowest z layer, so the liquid stays behind lines
                // and text.
                canvas.Children.Insert(0, liquidRectangle);

                var liquidRectangle2 = new Rectangle()
                {
                    Width = width,
                    Height = water2,
                    Fill = FindResource("LiquidDarkBrush") as SolidColorBrush,
                };

                Panel.SetZIndex(liquidRectangle2, ZINDEX_WATERLINE);
                Canvas.SetBottom(liquidRectangle2, 0);
                Canvas.SetLeft(liquidRectangle2, infoCanvasWidth / 2);

                canvas.Children.Insert(0, liquidRectangle2);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Viewbox-to-child size ratio: viewbox width 400 over child width 200 gives 2. When the
        /// widths give no usable ratio it falls back to heights, and returns -1 when both fail, for
        /// example when the sizes are zero before layout.
        /// </summary>
        protected double CalculateScale(Viewbox viewbox, FrameworkElement child)
        {
            var scale = viewbox.ActualWidth / child.ActualWidth;

            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale == 0)
            {
                scale = viewbox.ActualHeight / child.ActualHeight;
                if (double.IsNaN(scale) || double.IsInfinity(scale) || scale == 0)
                    scale = -1;
            }
            return scale;
        }

        protected virtual void SetCurrentSection()
        {
            // Looks up the deck section that matches this control's section group in the current
            // configuration; a missing config or deck gives null.
            var currentSection = Globals.Instance.CurrentConfig?.Deck?.GetConfigDeckSection(this.DeckSectionStepGroup);

            var currentContent = currentSection?.Content;

            // A section that has lost its content is cleared first, so listeners see the null
            // state before the new section arrives.
            if (CurrentSection != null && CurrentSection.Content == null)
            {
                SelectedDeckContentElement = null;
                CurrentSection = null;
            }

            SelectedDeckContentElement = currentContent;
            CurrentSection = currentSection;

            // The ranges are recalculated only when a section exists; with no section the previous
            // range values remain.
            if (CurrentSection != null)
            {
                _elementRangeValues = HeightCalculationHelper.GetElementRange(CurrentStep, ValueStepGroup, Globals.Instance.CurrentConfig);
                _bottomDistanceRangeValues = HeightCalculationHelper.GetBottomDistanceRange(Globals.Instance.CurrentConfig, CurrentSection.Content);
                OnPropertyChanged(nameof(ElementBottom));
                OnPropertyChanged(nameof(ElementHeight));
                OnPropertyChanged(nameof(BottomDistanceMin));
                OnPropertyChanged(nameof(BottomDistanceMax));
            }
        }

        protected FillingState GetFillingState(Pair<int, int> selection = null)
        {
            // DeckSectionStepGroup must be non-null here. A missing selection value is replaced by
            // an empty SelectionElement.
            var selectionItem = DeckSectionStepGroup.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();

            var configSection = Globals.Instance.CurrentConfig?.Deck?.GetConfigDeckSection(selectionItem);

            if (configSection != null)
            {
                // Without an explicit well, the first selected well is used; an empty well list
                // gives null.
                if (selection == null)
                    selection = selectionItem.Wells?.FirstOrDefault();

                if (configSection != null && CurrentStep != null && selection != null)
                {
                    if (Globals.Instance.CurrentConfig?.FillingStateInformation != null && Globals.Instance.CurrentConfig.FillingStateInformation.ContainsKey(configSection))
                    {
                        var wellTemplate = Globals.Instance.CurrentConfig?.FillingStateInformation[configSection];
                        // The well indices must lie inside the section's two-dimensional filling
                        // template, or null is returned.
                        if ((wellTemplate.GetLength(0) > selection.Item1) && (wellTemplate.GetLength(1) > selection.Item2))
                        {
                            if (wellTemplate[selection.Item1, selection.Item2].FillingStateList != null)
                                return wellTemplate[selection.Item1, selection.Item2].FillingStateList[CurrentStep.ID];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Horizontal handles count from the centre of the viewbox (valueRange is half its width);
        /// vertical handles count from the top.
        /// </summary>
        private double GetZeroPosition(double valueRange)
        {
            double zeroPosition = 0;
            if (_dragIsHSlide)
                zeroPosition = valueRange;
            return zeroPosition;
        }

        protected void UpdateValues()
        {
            // The filling state is read before the early return below, so GetFillingState's
            // preconditions apply on every call.
            var currentFillingState = GetFillingState();

            // Skips the update when the section group equals _lastStepGroup; a null group never
            // matches.
            if ((DeckSectionStepGroup?.Equals(_lastStepGroup) ?? false))
                return;

            // Keeps the last non-null filling state; a null result does not clear it.
            if (currentFillingState != null)
                _lastFillingState = currentFillingState;

            if (CurrentSection != null)
            {
                CreateInfos();
            }
        }
        #endregion

        #region IExtendedLifecycle
        void IExtendedLifecycle.Loaded()
        {
            IExtendedLifecycle_Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            IExtendedLifecycle_Unloaded();
        }

        protected virtual void IExtendedLifecycle_Loaded()
        {

        }

        protected virtual void IExtendedLifecycle_Unloaded()
        {
            // An unloaded control drops a section that has no content, the same cleanup
            // SetCurrentSection does before assigning.
            if (CurrentSection != null && CurrentSection.Content == null)
            {
                CurrentSection = null;
                SelectedDeckContentElement = null;
            }
        }

        #endregion

        public virtual void Dispose()
        {
            // Bindings are cleared first so that nulling the properties below does not write nulls
            // back into bound sources.
            BindingOperations.ClearAllBindings(this);

            CurrentStep = null;

            DeckSectionStepGroup = null;

            // Setting this to null runs OnValueStepChanged, which removes the handler from the old
            // group's TipTravel item.
            ValueStepGroup = null;

            ResizedCommand = null;

            SelectedDeckContentElement = null;

            _dragControl = null;
            _viewbox = null;

            _lastStepGroup = null;
        }

        #region INotifyPropertyChanged Implementation
        [field: NonSerializedAttribute()] // do not serialize
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local means a handler removed on another thread between the
        /// check and the call cannot cause a null call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
