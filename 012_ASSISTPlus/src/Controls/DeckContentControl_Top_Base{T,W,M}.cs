/*
 * Draws a top view of a deck item as well controls on two template canvases and turns mouse or
 * stylus drags over it into well-group selections kept in SectionContent.SelectedWells. Setting
 * Item hooks its RedrawNeeded event. A draw runs through CreateGraphic only after Loaded has set
 * _renderGrafic and something has set the _shouldRenderGrafic dirty flag. CreateGraphic then calls
 * the subclass's CreateTopView, which uses CreateWells to fill the inner canvas, sometimes on a
 * deferred dispatcher operation. Pointer input works in three steps that share the _mouseDrag*
 * fields: a press records the start and captures the mouse, each move rebuilds a highlighted
 * preview of groups under the drag rectangle, and the release commits the groups through
 * HandleMouseUp and SetSelection.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Helper;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Specialized;
using Orientation = ASSIST_Plus.Library.Labware.Deck.Orientation;

namespace ASSIST_Plus.Controls
{
    public abstract partial class DeckContentControl_Top_Base<T, W, M> : DeckContentControl_Top_Base,
        IDisposable, IExtendedLifecycle where T : DeckContentBase<W, M>
                                        where W : WellConfigurationBase, new()
                                        where M : Measurements<W>, new()
    {
        #region Fields

        /// <summary>
        /// Item is the drawn content. ItemChanged moves the RedrawNeeded subscription from the old
        /// value to the new one and asks for a redraw at once.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(T), typeof(DeckContentControl_Top_Base<T, W, M>),
            new PropertyMetadata(ItemChanged));
        /// <summary>
        /// Set to Visible in OnApplyTemplate for plate and tube holder controls inside a
        /// DeckSectionControl. CreateGraphic reads it to leave room for the row and column labels
        /// in edit mode.
        /// </summary>
        public static readonly DependencyProperty PlateIdentifierVisibilityProperty = DependencyProperty.Register("PlateIdentifierVisibility", typeof(Visibility), typeof(DeckContentControl_Top_Base<T, W, M>));

        /// <summary>
        /// Rendering gate that the Loaded handler sets to true, so nothing is drawn before the
        /// template is loaded.
        /// </summary>
        protected bool _renderGrafic;
        /// <summary>
        /// Dirty flag, set by DataContextChanged and Item_RedrawNeeded and cleared by CreateGraphic
        /// when a draw starts. A repeated Loaded therefore redraws only if something changed in
        /// between.
        /// </summary>
        protected bool _shouldRenderGrafic;
        /// <summary>
        /// Wells sit at z-index 3, below the well-bound overlays (4) and the selection shapes (5).
        /// </summary>
        private const int ZINDEX_WELLCONTROL = 3;
        /// <summary>
        /// Minimum pixel size for the selection rectangle and the point marker, so a click with no
        /// movement still gives a visible 4x4 shape.
        /// </summary>
        private const double SELECTION_MIN_SIZE = 4;

        /// <summary>
        /// Inner canvas cache, filled from the template on the first move or release of a drag.
        /// </summary>
        private System.Windows.Controls.Canvas _topViewCanvas;
        /// <summary>
        /// The delegate is kept in a field so the same instance can be removed and re-added in the
        /// Loaded handler. A new lambda would never match on -=.
        /// </summary>
        private readonly Action<object, EventArgs> _selectionChangedAction;
        /// <summary>
        /// Pending background operation that fills the wells. It is aborted before a new one is
        /// queued and on Dispose, so an old queued fill cannot run after a newer one.
        /// </summary>
        private DispatcherOperation _currentRenderThread;

        /// <summary>
        /// True from an accepted press until release, or until a move shows that no button is still
        /// down.
        /// </summary>
        private bool _mouseDragging;
        /// <summary>
        /// Drag direction: true adds groups and false removes them. It is set from the state of the
        /// first well the drag covers.
        /// </summary>
        private bool _mouseDragIsSelecting;
        /// <summary>
        /// Press point in this control's coordinates. Together with _mouseDragEnd it spans the
        /// selection rectangle.
        /// </summary>
        private Point _mouseDragStart;
        /// <summary>
        /// First well the drag rectangle covered. It stays null until the rectangle reaches a well,
        /// and no preview is built before then.
        /// </summary>
        private Well _mouseDragStartWell;
        /// <summary>
        /// Spacing taken at press time, so every group built during one drag uses the same spacing.
        /// </summary>
        private SpacingInformation _mouseDragSpacing;
        private Point _mouseDragEnd;
        #endregion Fields


        public DeckContentControl_Top_Base()
        {
            // The event args are cast with 'as'. Args of another type arrive as null, which
            // SelectedWells_CollectionChanged treats as "refresh every selected group".
            _selectionChangedAction = (o, e) => this.SelectedWells_CollectionChanged(o, e as NotifyCollectionChangedEventArgs);
            this.PreviewMouseLeftButtonDown += (o, e) =>
            {
                // A mouse press promoted from a stylus is marked handled in the preview phase. The
                // bubbling MouseLeftButtonDown then skips Deck_MouseTouchDown, and the touch is
                // handled once, through StylusDown.
                if (e.StylusDevice != null)
                {
                    e.Handled = true;
                }
            };
            this.MouseLeftButtonDown += Deck_MouseTouchDown;
            this.StylusDown += Deck_MouseTouchDown;
            this.MouseMove += Deck_MouseMoved;
            this.MouseUp += Deck_MouseUp;
            // A new data context only marks the graphic dirty. The redraw happens at the next
            // Loaded or RedrawNeeded.
            this.DataContextChanged += (o, e) => { _shouldRenderGrafic = true; };
        }

        #region DependencyProperties

        public T Item
        {
            get => (T)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public Visibility PlateIdentifierVisibility
        {
            get => (Visibility)GetValue(PlateIdentifierVisibilityProperty);
            set => SetValue(PlateIdentifierVisibilityProperty, value);
        }

        #endregion DependencyProperties

        #region Base Methods

        /// <summary>
        /// Subclasses build the item-specific drawing here. CreateGraphic passes the outer canvas
        /// and the inner canvas found with an 'as' cast, which can be null.
        /// </summary>
        protected abstract void CreateTopView(Canvas outerCanvas, Canvas innerCanvas);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Plate identifiers are shown only for plate and tube holder controls hosted in a
            // DeckSectionControl. Other controls keep the default visibility.
            if (this.FindParent<DeckSectionControl>() != null)
            {
                if ((this is PlateControl_Top || this is TubeholderControl_Top))
                {
                    PlateIdentifierVisibility = Visibility.Visible;
                }
            }
            // The Loaded handler does the first draw, because _renderGrafic is only set there.
            this.Loaded += DeckContentControl_Top_Base_Loaded;
        }

        /// <summary>
        /// Enables rendering, re-hooks the selection notifications and tries to draw.
        /// IExtendedLifecycle.Loaded calls this too, with null arguments.
        /// </summary>
        private void DeckContentControl_Top_Base_Loaded(object sender, RoutedEventArgs e)
        {
            _renderGrafic = true;
            if (SectionContent != null)
            {
                // Removing before adding keeps exactly one subscription, however often Loaded
                // runs.
                SectionContent.SelectedWellsChanged -= _selectionChangedAction;
                SectionContent.SelectedWellsChanged += _selectionChangedAction;
            }
            CreateGraphic();
        }

        /// <summary>
        /// Static callback for ItemProperty. It unhooks the old item so a replaced item can no
        /// longer trigger redraws on this control.
        /// </summary>
        private static void ItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckContentControl_Top_Base<T, W, M> control)
            {
                if (e.OldValue is T oldItem)
                {
                    oldItem.RedrawNeeded -= control.Item_RedrawNeeded;
                }

                if (e.NewValue is T newItem)
                {
                    newItem.RedrawNeeded += control.Item_RedrawNeeded;
                    // Marks the graphic dirty and tries to draw. Before Loaded the draw is
                    // skipped, but the dirty flag stays set for the Loaded handler.
                    control.Item_RedrawNeeded(newItem, EventArgs.Empty);
                }
            }
        }

        private void Item_RedrawNeeded(object sender, EventArgs e)
        {
            _shouldRenderGrafic = true;
            CreateGraphic();
        }

        /// <summary>
        /// Runs only once the template has the inner canvas. With null args every selected group
        /// refreshes; otherwise only the added groups do, and removed groups are not touched here.
        /// </summary>
        protected override void SelectedWells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.GetTemplateChild("TopView_Inner_Canvas") is Canvas)
            {
                if (e == null)
                {
                    if (SectionContent?.SelectedWells != null)
                    {
                        foreach (WellGroup wellGroup in SectionContent.SelectedWells)
                        {
                            wellGroup.Refresh();
                        }
                    }
                }
                else if (e.NewItems != null)
                {
                    foreach (WellGroup wellGroup in e.NewItems)
                    {
                        wellGroup.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the "previous step" marker in step with the collection: groups that leave it get
        /// IsPrevious false, and groups that join it get true.
        /// </summary>
        protected override void PrevStepSelectedWells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.GetTemplateChild("TopView_Inner_Canvas") is Canvas)
            {
                if (e.OldItems != null)
                {
                    foreach (WellGroup wellGroup in e.OldItems)
                    {
                        wellGroup.IsPrevious = false;
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (WellGroup wellGroup in e.NewItems)
                    {
                        wellGroup.IsPrevious = true;
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shared press handler for mouse and stylus. It needs a configured pipette and a
        /// SectionContent, and it moves keyboard focus to the deck's "DeckControlFocus" check box
        /// before deciding whether selection is allowed.
        /// </summary>
        private void Deck_MouseTouchDown(object sender, EventArgs e)
        {
            if (Globals.Instance.CurrentConfig.Pipette != null && SectionContent != null)
            {
                if (this.FindParent<DeckControl>()?.FindChild<CheckBox>("DeckControlFocus") is CheckBox focus)
                {
                    focus.Focus();
                }
                if (!CheckIfSelectionAllowed()) { return; }

                // Makes sure a valid spacing is selected before it is copied into
                // _mouseDragSpacing.
                SetCurrentSpacing();

                _mouseDragging = true;
                _mouseDragSpacing = SectionContent.SelectedSpacing;

                switch (e)
                {
                    case MouseEventArgs _e:
                        _mouseDragStart = _e.GetPosition(this);
                        _e.Handled = true;
                        break;

                    case StylusEventArgs _e:
                        _mouseDragStart = _e.GetPosition(this);
                        _e.Handled = true;
                        break;

                    default:
                        return;
                }

                // Capturing the mouse keeps move and release events coming to this control even
                // when the pointer leaves it.
                Mouse.Capture(this);
            }
        }

        private void Deck_MouseMoved(object sender, MouseEventArgs e) => Deck_MouseMoved(sender, e, false);
        private void Deck_MouseMoved(object sender, MouseEventArgs e, bool forceExecute)
        {
            if (_mouseDragging && this.DataContext is Section)
            {
                // A mouse move with neither button pressed means the release was missed, so the
                // drag is cancelled. forceExecute lets Deck_MouseUp replay a move with synthetic
                // args, whose button state already reads released.
                if (e.StylusDevice == null && !forceExecute && (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed))
                {
                    _mouseDragging = false;
                    _mouseDragStartWell = null;
                    Mouse.Capture(null);
                    return;
                }

                if (_topViewCanvas == null)
                {
                    _topViewCanvas = this.GetTemplateChild("TopView_Inner_Canvas") as Canvas;
                }

                Canvas canvas = _topViewCanvas;
                var item = this.Item;
                var pos = e.GetPosition(this);
                // A stylus point left of this control is ignored only when it is also left of the
                // enclosing DeckControl, that is, when the pen is off the deck.
                if (e.StylusDevice != null && pos.X < 0)
                {
                    if (e.GetPosition(this.FindParent<DeckControl>()).X < 0)
                    {
                        return;
                    }
                }
                _mouseDragEnd = pos;
                // The rectangle runs from the press point to the current point, normalized for any
                // drag direction.
                var selection = GetSelectionTuple();

                var wellsInSelection = GetPositionsInSelection(canvas, selection.Item1).ToList();

                if (wellsInSelection.Any())
                {
                    var wells = item.Wells.WellInformations;

                    // Outside WellSelection mode, the first covered well fixes the start well and
                    // the direction. Starting on an unselected well selects, and starting on a
                    // selected well deselects. In WellSelection mode the start well is set on
                    // release by EmulateSelectionOnPoint.
                    if (_mouseDragStartWell == null && CurrentSelectionMode != SelectionMode.WellSelection)
                    {
                        var well = wells.GetWellFromEnumerable(wellsInSelection.FirstOrDefault());
                        if (well != null)
                        {
                            _mouseDragStartWell = well;
                            _mouseDragIsSelecting = !well.IsSelected;
                        }
                    }
                    if (_mouseDragStartWell != null)
                    {
                        // Clears the previous preview first, so groups that fall out of a
                        // shrinking rectangle lose their highlight.
                        HighlightSelection(null);
                        var wellGroups = GetWellGroupsInSelection(wells, wellsInSelection, _mouseDragSpacing, CurrentSelectionBrush, CurrentSelectionMode);
                        // A SampleCount of -1 means no limit. Otherwise the preview is cut to that
                        // many groups: for example, SampleCount 3 with 5 groups found previews the
                        // first 3.
                        if (SectionContent.SampleCount > -1)
                        {
                            wellGroups = wellGroups.Take(Math.Min(SectionContent.SampleCount, wellGroups.Count()));
                        }
                        HighlightSelection(wellGroups);

                    }
                }
            }
        }

        /// <summary>
        /// Release handler. It cleans up the drag state and releases the capture on every path that
        /// ran with an active drag.
        /// </summary>
        private void Deck_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseDragging)
            {
                if (_topViewCanvas == null)
                {
                    _topViewCanvas = this.GetTemplateChild("TopView_Inner_Canvas") as Canvas;
                }

                MouseEventArgs _e = new MouseEventArgs(e.MouseDevice, e.Timestamp);

                if (CurrentSelectionMode == SelectionMode.WellSelection)
                {
                    // In WellSelection mode the well under the release point becomes the start
                    // well. If that well is not selected, the drag ends with no change.
                    EmulateSelectionOnPoint(_topViewCanvas, _e);
                    if (_mouseDragStartWell != null && !_mouseDragStartWell.IsSelected)
                    {
                        _mouseDragging = false;
                        Mouse.Capture(null);
                        _mouseDragStartWell = null;
                        return;
                    }
                }
                // The pointer did not move between press and release, so no move may have built a
                // preview. A forced move computes one for the zero-size rectangle at the click
                // point.
                if (e.GetPosition(this).Equals(_mouseDragStart))
                {
                    Deck_MouseMoved(sender, _e, true);
                }

                // Commits the selection. It must run before _mouseDragStartWell is cleared,
                // because the group logic depends on the drag state.
                HandleMouseUp(_topViewCanvas);
                _mouseDragging = false;
                _mouseDragStartWell = null;
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Creates a Collumn Description for Wellplates.
        /// </summary>
        /// <param name="wellSize">The desired height/width of the Collumn.</param>
        /// <param name="outerCanvas">The outer Canvas on which to put the Decription.</param>
        protected void CreateCollumnIdentifier(double wellSize, Canvas outerCanvas)
        {
            // Each pair holds a label text and its x offset in canvas units, both from the item's
            // measurements.
            foreach (var pair in Item.Measurements.CreateCollumnIdentifier(Item.Wells))
            {
                var label = new Label()
                {
                    Name = $"Collumn_ID_{pair.Item1}",
                    Content = pair.Item1,
                    Tag = pair.Item1,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Style = FindResource("CoordDescriptionLabelStyle") as Style
                };

                var height = Measurements.CalcPixel(Item.Wells.Size);
                // The label box is capped at 35 and centred on its column: with wellSize 50, the
                // width is 35 and the left edge is x + 7.5.
                Viewbox ret = new Viewbox()
                {
                    Height = Math.Min(wellSize, 35),
                    Width = Math.Min(wellSize, 35),
                    IsEnabled = false,
                    Child = label
                };
                outerCanvas.Children.Add(ret);
                Canvas.SetLeft(ret, pair.Item2 + (wellSize - ret.Width) / 2);
                Well well = Item.Wells.WellInformations.FirstOrDefault();

                // With portrait wells the column labels go above the plate. Otherwise they go just
                // below the footprint.
                if (well?.Orientation == Orientation.Portrait)
                {
                    // With a well height of 40 and a box of 35, the top is -20 - 17.5 + 5 = -32.5,
                    // above the canvas origin.
                    Canvas.SetTop(ret, (-height / 2) - (ret.Height / 2) + 5);
                }
                else
                {
                    Canvas.SetTop(ret, Item.Measurements.FootprintWidth);
                }
            }
        }

        /// <summary>
        /// Creates a Row Description for Wellplates.
        /// </summary>
        /// <param name="wellSize">The desired height/width of the Row.</param>
        /// <param name="outerCanvas">The outer Canvas on which to put the Decription.</param>
        protected void CreateRowIdentifier(double wellSize, Canvas outerCanvas)
        {
            // Same pattern as the column labels, but each pair gives the row label text and its y
            // offset.
            foreach (var pair in Item.Measurements.CreateRowIdentifier(Item.Wells))
            {
                var label = new Label()
                {
                    Name = $"Row_ID_{pair.Item1}",
                    Content = pair.Item1,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Style = FindResource("CoordDescriptionLabelStyle") as Style
                };

                var height = Measurements.CalcPixel(Item.Wells.Size);
                Viewbox ret = new Viewbox()
                {
                    Height = Math.Min(height, 35),
                    Width = Math.Min(wellSize, 35),
                    IsEnabled = false,
                    Child = label
                };
                outerCanvas.Children.Add(ret);
                // Places the box to the left of the canvas, overlapping the edge by 3 units.
                Canvas.SetLeft(ret, (ret.Width * -1) + 3);
                // Centres the box on the row: with y 100, height 40 and box height 35, the top is
                // 100 + 20 - 17.5 = 102.5.
                Canvas.SetTop(ret, pair.Item2 + height / 2 - (ret.Height / 2));
            }
        }

        private void CreateGraphic()
        {
            // Draws only with an item and its well configuration, after Loaded, and when the
            // graphic is marked dirty.
            if (Item != null && Item.Wells != null && _renderGrafic && _shouldRenderGrafic)
            {
                // The flag is cleared before drawing, so a redraw request raised during the draw
                // marks the graphic dirty again.
                _shouldRenderGrafic = false;
                // Measurements are recalculated from the wells first, because the footprint and
                // label placement below depend on them.
                Item.Measurements.CalculateMeasurements(Item.Wells);
                var innerCanvas = this.GetTemplateChild("TopView_Inner_Canvas") as Canvas;
                if (this.GetTemplateChild("TopView_Outer_Canvas") is Canvas outerCanvas)
                {
                    // Footprint length sets the minimum width and footprint width sets the minimum
                    // height.
                    outerCanvas.MinWidth = Item.Measurements.FootprintLength;
                    outerCanvas.MinHeight = Item.Measurements.FootprintWidth;

                    if (PlateIdentifierVisibility == Visibility.Visible
                        && CurrentSelectionMode == SelectionMode.EditMode)
                    {
                        // A left and bottom margin of one well size in pixels leaves room for the
                        // row labels on the left and the landscape column labels below the
                        // footprint.
                        outerCanvas.Margin = new Thickness(Measurements.CalcPixel(Item.Wells.Size), 0, 0, Measurements.CalcPixel(Item.Wells.Size));
                    }
                    CreateTopView(outerCanvas, innerCanvas);
                }
            }
        }

        protected void CreateWells(Canvas innerCanvas)
        {
            // Wells are laid out in the orientation of the enclosing section, and in landscape
            // when there is no section or orientation.
            DeckSectionControl deckSectionControl = innerCanvas.FindParent<DeckSectionControl>();

            Orientation orientation = Orientation.Landscape;
            if (deckSectionControl != null)
            {
                orientation = deckSectionControl.Section?.ContentOrientation ?? Orientation.Landscape;
            }

            var wells = Item.CreateWells(orientation);

            // A fill still queued from an earlier draw is aborted, so it cannot run after this
            // newer one.
            if(_currentRenderThread != null)
            {
                _currentRenderThread.Abort();
                _currentRenderThread = null;
            }
            // SampleRecent controls are filled synchronously. All others are filled at Background
            // dispatcher priority, which lets input and layout run first and lets a newer draw
            // abort the fill.
            if (DeckControlType == DeckControlType.SampleRecent)
            {
                LoadWells(innerCanvas, wells);
            }
            else
            {
                _currentRenderThread = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    LoadWells(innerCanvas, wells);
                }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Rebuilds the well controls on the inner canvas. Only existing WellControl children are
        /// removed, so labels and other shapes stay in place.
        /// </summary>
        private void LoadWells(Canvas innerCanvas, List<Well> wells)
        {
            if (Item != null)
            {
                foreach (WellControl child in innerCanvas.Children.OfType<WellControl>().ToList())
                {
                    innerCanvas.Children.Remove(child);
                }

                // A snapshot of the selected groups, used to restore each well's selection, brush
                // and highlight on the new controls.
                List<WellGroup> wellGroups = SectionContent?.SelectedWells.ToList();
                foreach (var well in wells)
                {
                    var wellControl = new WellControl(well, this.DeckControlType, this.CurrentSelectionMode);
                    if (!wellGroups.IsNullOrEmpty())
                    {
                        var group = wellGroups.Find(i => i.Wells?.Contains(well) ?? false);
                        if (group != null)
                        {
                            well.IsSelected = true;
                            well.Selection = group.Selection;
                            well.FillBrush = group.FillBrush;
                            well.IsHighlighted = group.IsHighlighted;
                        }
                    }

                    // Width is the larger of column gap and well size, converted to pixels: for
                    // example, a gap of 9 and a size of 6.5 use 9.
                    wellControl.Width = Measurements.CalcPixel((Item.Wells.CollumnGap > Item.Wells.Size) ? Item.Wells.CollumnGap : Item.Wells.Size);
                    //Rows of wellplates contain 2 Wells besides each other. Height therefore must be set differently
                    wellControl.Height = Measurements.CalcPixel((Item.GetType().Equals(typeof(Reservoir))) ? (Item as Reservoir).Wells.RowGap : ((Item.Wells.RowGap > Item.Wells.Size) ? Item.Wells.RowGap : Item.Wells.Size));
                    innerCanvas.Children.Add(wellControl);
                    Canvas.SetTop(wellControl, well.Location.Y);
                    Canvas.SetLeft(wellControl, well.Location.X);
                    Panel.SetZIndex(wellControl, ZINDEX_WELLCONTROL);
                    _currentRenderThread = null;
                }
            }
        }

        /// <summary>
        /// Selection is blocked on a material deck that shows empty sections with its group area
        /// visible. In WellSelection mode it is also blocked when SampleCount is -1.
        /// </summary>
        private bool CheckIfSelectionAllowed()
        {
            if (this.FindParent<DeckControl>() is var deck
                && deck != null
                && deck.ShowEmptySections
                && deck.GroupAreaVisibility == Visibility.Visible
                && deck.DeckControlType == DeckControlType.Material)
            {
                return false;
            }
            if (CurrentSelectionMode == SelectionMode.WellSelection)
            {
                if (this.SectionContent.SampleCount == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the pointer position into a zero-size rectangle. It sets the start well from the
        /// first well found there, but only when none is set yet, and leaves the drag direction
        /// unchanged.
        /// </summary>
        private void EmulateSelectionOnPoint(Canvas canvas, MouseEventArgs e)
        {
            _mouseDragStart = e.GetPosition(this);
            _mouseDragEnd = _mouseDragStart;
            var selection = GetSelectionTuple();
            var wellsInSelection = GetPositionsInSelection(canvas, selection.Item1).ToList();

            if (wellsInSelection.Any())
            {
                var wells = Item.Wells.WellInformations;

                if (_mouseDragStartWell == null)
                {
                    var well = wells.GetWellFromEnumerable(wellsInSelection.FirstOrDefault());
                    if (well != null)
                    {
                        _mouseDragStartWell = well;
                    }
                }
            }
        }

        /// <summary>
        /// Without a parent deck, or in WellSelection or ManualFilling mode, the preview built
        /// during the drag is the selection, so only the change notification is raised.
        /// </summary>
        private void HandleMouseUp(Canvas canvas)
        {
            DeckControl deck = this.FindParent<DeckControl>();

            if (deck == null || CurrentSelectionMode == SelectionMode.WellSelection || CurrentSelectionMode == SelectionMode.ManualFilling)
            {
                InvokeSelectedWellsChanged();
                return;
            }

            // The preview is cleared, and the groups are recomputed from the final rectangle and
            // applied for real.
            HighlightSelection(null);
            var wellsInSelection = GetSelectionTuple().Item1;
            var posInSelection = GetPositionsInSelection(canvas, wellsInSelection).ToList();
            if (posInSelection.Any())
            {
                List<Well> wells = Item.Wells.WellInformations;

                var wellGroups = GetWellGroupsInSelection(wells, posInSelection, _mouseDragSpacing, this.CurrentSelectionBrush, CurrentSelectionMode);
                if (wellGroups.Any())
                {
                    // The deck decides whether a selection in this section may go ahead. A false
                    // result discards the preview and leaves the selection unchanged.
                    var checkResult = deck.CheckSectionChange(this, CurrentSelectionBrush);

                    switch (checkResult)
                    {
                        case true:
                            if (CurrentSelectionMode == SelectionMode.ManualFilling)
                            {
                                return;
                            }
                            break;

                        case false:
                            HighlightSelection(null);
                            return;
                    }
                    SetSelection(wellGroups);
                    InvokeSelectedWellsChanged();
                }
            }
        }

        /// <summary>
        /// Maps grid positions to well groups without duplicates. A well already in a collected
        /// group is skipped. A group already in SelectedWells is reused. A new group is built only
        /// while selecting outside WellSelection mode.
        /// </summary>
        private IEnumerable<WellGroup> GetWellGroupsInSelection(IEnumerable<Well> wells, IEnumerable<Tuple<int, int>> wellsInSelection, SpacingInformation spacing, WellSelection wellSelection, SelectionMode selectionMode)
        {
            Section section = this.DataContext as Section;
            int channels = GetChannelsInSection();
            List<WellGroup> groups = new List<WellGroup>();

            // With portrait content, positions are ordered by Item1 descending and then by Item2,
            // so groups are built starting from the opposite side.
            if(section.ContentOrientation == Orientation.Portrait)
            {
                wellsInSelection = wellsInSelection.OrderByDescending(i => i.Item1).ThenBy(i => i.Item2);
            }

            foreach (var pos in wellsInSelection)
            {
                var well = wells.GetWellFromEnumerable(pos);

                if (well != null)
                {
                    //Check if well was already added to another group. E.g. 6 Well consists of 2 Wells. Whole group is visible, if one of the wells is selected.
                    WellGroup wellGroup;
                    if ((wellGroup = groups.Find(g => g.Wells.Contains(well))) == null)
                    {
                        // Creates new group if it is not in the selected Wells-Dictionary and the mouse was dragged from an unselected position to a selected position.
                        // Also always creates groups while in a selectionmode other than in the WellSelectionMode.
                        wellGroup = SectionContent.SelectedWells.FirstOrDefault(g => g.Wells.Contains(well));
                        if (wellGroup == null)
                        {
                            if (selectionMode != SelectionMode.WellSelection && _mouseDragIsSelecting)
                            {
                                wellGroup = new WellGroup(well, channels, spacing, wellSelection) { ForceLockWellPreviousState = true };
                                // A new group is kept only if it is complete. For example, with an
                                // 8-channel pipette a group that runs off the plate edge has fewer
                                // than 8 wells and is dropped.
                                if (wellGroup.Wells.Count == channels)
                                {
                                    // Checkes wether any well of the new group already exists in another group.
                                    // If any well falls through this check, the well is not added, which prevents the occurrence of 'holes' within the selection
                                    if (!wellGroup.Wells.Any(w => groups.Any(g => g.Wells.Contains(w))))
                                    {
                                        //handles previously selected groups. 
                                        if (SectionContent.PrevStepSelectedWells.Any(g=>g.IdentifierWell == wellGroup.IdentifierWell))
                                        {
                                            wellGroup.IsPrevious = true;
                                        }

                                        groups.Add(wellGroup);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Checks wether the selected well-group should be added 
                            bool add = true;
                            // In edit mode an existing group is added only if it would change: a
                            // selecting drag skips groups that are already selected, and a
                            // deselecting drag takes only selected groups that carry the current
                            // brush.
                            if (selectionMode == SelectionMode.EditMode)
                            {
                                if (_mouseDragIsSelecting != wellGroup.IsSelected)
                                {
                                    if (!_mouseDragIsSelecting)
                                    {
                                        add = wellGroup.Selection == this.CurrentSelectionBrush;
                                    }
                                }
                                else
                                {
                                    add = false;
                                }
                            }

                            if (add)
                            {
                                groups.Add(wellGroup);
                            }
                        }
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Computes the available spacings when there are none, then falls back to the first
        /// available one when the chosen spacing is missing or no longer valid. If nothing is
        /// available, a notice is shown for 5 seconds.
        /// </summary>
        private void SetCurrentSpacing()
        {
            if (Globals.Instance.CurrentConfig.Pipette != null && SectionContent != null)
            {
                Section section = this.DataContext as Section;

                if (SectionContent.AvailableSpacing == null || !SectionContent.AvailableSpacing.Any())
                {
                    SectionContent.CalcSpacing(Globals.Instance.CurrentConfig?.Pipette, section.ContentOrientation, Item);
                }
                if (SectionContent.SelectedSpacing == null || !SectionContent.AvailableSpacing.Contains(SectionContent.SelectedSpacing))
                {
                    SectionContent.SelectedSpacing = SectionContent.AvailableSpacing?.FirstOrDefault();
                    if (SectionContent.SelectedSpacing == null)
                    {
                        Globals.Instance.Notify("Selection with this pipette not possible.", new TimeSpan(0, 0, 5));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the collected groups in edit mode only. Selecting sets the current brush and
        /// marks the groups selected. Deselecting clears them and removes them from SelectedWells
        /// unless they are still highlighted.
        /// </summary>
        private void SetSelection(IEnumerable<WellGroup> wellGroups)
        {
            List<WellGroup> addedGroups = new List<WellGroup>();
            foreach (var wellGroup in wellGroups)
            {
                if (CurrentSelectionMode == SelectionMode.EditMode)
                {
                    if (this._mouseDragIsSelecting)
                    {
                        wellGroup.Selection = this.CurrentSelectionBrush;
                        wellGroup.IsSelected = true;
                        addedGroups.Add(wellGroup);
                        // With a single sample, only the first group is taken.
                        if (SectionContent.SampleCount == 1)
                        {
                            break;
                        }
                    }
                    else
                    {
                        wellGroup.Selection = WellSelection.None;
                        wellGroup.IsSelected = false;
                        if (!wellGroup.IsHighlighted)
                        {
                            SectionContent.SelectedWells.Remove(wellGroup);
                        }
                    }
                }
            }

            // With a single sample, adding a new group removes every group in SelectedWells that
            // carries the current brush, so that brush marks one group at a time.
            if (SectionContent.SampleCount == 1)
            {
                var otherGroups = SectionContent.SelectedWells.Where(g => g.Selection == this.CurrentSelectionBrush).ToList() ?? new List<WellGroup>();
                if (addedGroups.Any() && otherGroups.Any())
                {
                    otherGroups.ForEach(g =>
                    {
                        g.IsSelected = false;
                        g.Selection = WellSelection.None;
                        SectionContent.SelectedWells.Remove(g);
                    });
                }
                if(addedGroups.Count > 1)
                {
                    // Keeps only the last added group.
                    addedGroups.RemoveRange(0, addedGroups.Count -1);
                }
            }
            SectionContent.SelectedWells.AddRange(addedGroups);
        }

        /// <summary>
        /// Normalizes the drag into a rectangle with positive size. For example, a start of (50,40)
        /// and an end of (20,10) give X 20, Y 10, width 30 and height 30, with the centre at
        /// (35,25).
        /// </summary>
        private (Rect SelectionOnControl, Point SelectionCenter) GetSelectionTuple()
        {
            Rect SelectionOnControl = new Rect()
            {
                X = Math.Min(_mouseDragStart.X, _mouseDragEnd.X),
                Y = Math.Min(_mouseDragStart.Y, _mouseDragEnd.Y),
                Width = Math.Abs(_mouseDragEnd.X - _mouseDragStart.X),
                Height = Math.Abs(_mouseDragEnd.Y - _mouseDragStart.Y)
            };

            Point SelectionCenter = new Point()
            {
                X = SelectionOnControl.X + (SelectionOnControl.Width / 2),
                Y = SelectionOnControl.Y + (SelectionOnControl.Height / 2)
            };
            return (SelectionOnControl, SelectionCenter);
        }

        private int GetChannelsInSection()
        {
            var reservoirWellConfig = Item.Wells as ReservoirWellConfiguration;
            var channels = Globals.Instance.CurrentConfig?.Pipette?.Channels ?? 1;
            // A reservoir with only one row in landscape orientation, or one column in portrait
            // orientation, is selected as one-well groups. In every other case the pipette's
            // channel count applies, and it is 1 when no pipette is set.
            if (reservoirWellConfig != null)
            {
                // The reservoir special case applies only when the data context is a Section.
                // Otherwise the channel count is returned.
                if (this.DataContext is Section section)
                {
                    if (reservoirWellConfig.CollumnCount > 1 && section.ContentOrientation == Orientation.Portrait)
                    {
                        return channels;
                    }
                    else if (reservoirWellConfig.RowCount > 1 && section.ContentOrientation == Orientation.Landscape)
                    {
                        return channels;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return channels;
        }

        /// <summary>
        /// Builds the preview. The given groups are highlighted and any missing from SelectedWells
        /// are added, so they become visible. Highlighted groups not in the list, matched by
        /// IdentifierWell, lose their highlight, and those that are not selected leave
        /// SelectedWells. Passing null clears the whole preview.
        /// </summary>
        private void HighlightSelection(IEnumerable<WellGroup> wells)
        {
            if (wells == null)
            {
                wells = new List<WellGroup>();
            }
            wells.ForEach(g => { if (!g.IsHighlighted) { g.IsHighlighted = true; } });
            if (!SectionContent.SelectedWells.SequenceEqual(wells))
            {
                var newGroups = wells.Where(w => !SectionContent.SelectedWells.Contains(w));
                SectionContent.SelectedWells.AddRange(newGroups);
            }

            SectionContent.SelectedWells.Where(g => g.IsHighlighted).Where(g => !wells.Any(w => w.IdentifierWell == g.IdentifierWell)).ToList().ForEach(g =>
            {
                g.IsHighlighted = false;
                if (!g.IsSelected)
                {
                    SectionContent.SelectedWells.Remove(g);
                }
            });
        }

        /// <summary>
        /// Converts the rectangle to millimetres for the section. Rectangles that lie entirely
        /// before the first well or past the last well return an empty list at once; the rest are
        /// resolved by SectionCoordinateHelper.
        /// </summary>
        private IEnumerable<Tuple<int, int>> GetPositionsInSelection(Canvas canvas, Rect selectionOnControl)
        {
            var sec = this.DataContext as Section;
            var item = Item;
            var wellConfig = item.Wells;

            if (sec == null || item == null)
            {
                return null;
            }

            Rect selectionInMm = SectionCoordinateHelper.BoundsToMM(sec, selectionOnControl);
            var firstWellBounds = SectionCoordinateHelper.GetWellBounds(wellConfig);
            var lastWellBounds = SectionCoordinateHelper.GetWellBounds(wellConfig, wellConfig.CollumnCount - 1, wellConfig.RowCount - 1);
            var wellSize = SectionCoordinateHelper.GetWellSize(wellConfig);
            if (selectionInMm.Right < firstWellBounds.Left ||
                selectionInMm.Bottom < firstWellBounds.Top)
            {
                return new List<Tuple<int, int>>();
            }

            if (selectionInMm.Left > lastWellBounds.Right ||
                selectionInMm.Top > lastWellBounds.Bottom)
            {
                return new List<Tuple<int, int>>();
            }

            return SectionCoordinateHelper.GetPointsInSelection(wellConfig, selectionInMm);
        }

        /// <summary>
        /// Reuses the rectangle named "SelectionRect" when it exists and creates it at z-index 5
        /// otherwise. It moves and resizes that rectangle to the given bounds, with at least
        /// SELECTION_MIN_SIZE per side.
        /// </summary>
        private void DrawSelectionRectangle(Canvas canvas, Rect bounds)
        {
            var rectangle = this.FindChild<System.Windows.Shapes.Rectangle>("SelectionRect");

            if (rectangle == null)
            {
                rectangle = new System.Windows.Shapes.Rectangle()
                {
                    Name = "SelectionRect",
                    Stroke = new SolidColorBrush(Colors.Red),
                    StrokeThickness = 2
                };
                Panel.SetZIndex(rectangle, 5);
                canvas.Children.Add(rectangle);
            }
            Canvas.SetLeft(rectangle, bounds.X);
            Canvas.SetTop(rectangle, bounds.Y);
            rectangle.Width = Math.Max(bounds.Width, SELECTION_MIN_SIZE);
            rectangle.Height = Math.Max(bounds.Height, SELECTION_MIN_SIZE);
        }

        private void DrawSelectionPoint(Canvas canvas, Point point)
        {
            var rectangle = this.FindChild<System.Windows.Shapes.Rectangle>("SelectionPoint");
            if (rectangle == null)
            {
                rectangle = new System.Windows.Shapes.Rectangle()
                {
                    Name = "SelectionPoint",
                    Fill = new SolidColorBrush(Colors.Red),
                    Width = SELECTION_MIN_SIZE,
                    Height = SELECTION_MIN_SIZE
                };
                Panel.SetZIndex(rectangle, 5);
                canvas.Children.Add(rectangle);
            }

            // Centres the 4x4 marker on the point: a point at (100,60) puts the left edge at 98
            // and the top at 58.
            Canvas.SetLeft(rectangle, point.X - (SELECTION_MIN_SIZE / 2));
            Canvas.SetTop(rectangle, point.Y - (SELECTION_MIN_SIZE / 2));
        }

        /// <summary>
        /// Replaces all earlier "WellBounds" overlays with one faint rectangle per given position,
        /// green by default. Bounds in millimetres are converted to pixels with CalcPixel, and
        /// empty bounds are skipped.
        /// </summary>
        private void DrawWellBounds(Canvas canvas, WellConfigurationBase wellConfig, IEnumerable<Tuple<int, int>> wells, SolidColorBrush brush = null)
        {
            var bounds = this.FindChildren<System.Windows.Shapes.Rectangle>("WellBounds");

            bounds?.ForEach(c => canvas.Children.Remove(c));

            if (brush == null)
            {
                brush = new SolidColorBrush(Colors.Green);
            }

            if (wells != null)
            {
                wells.ForEach(w =>
                {
                    Rect wellBounds = SectionCoordinateHelper.GetWellBounds(wellConfig, w.Item1, w.Item2);
                    if (!wellBounds.IsEmpty)
                    {
                        var rectangle = new System.Windows.Shapes.Rectangle()
                        {
                            Name = "WellBounds",
                            Fill = brush,
                            Opacity = 0.05
                        };
                        Panel.SetZIndex(rectangle, 4);
                        Canvas.SetTop(rectangle, Measurements.CalcPixel(wellBounds.Top));
                        Canvas.SetLeft(rectangle, Measurements.CalcPixel(wellBounds.Left));
                        rectangle.Width = Measurements.CalcPixel(wellBounds.Width);
                        rectangle.Height = Measurements.CalcPixel(wellBounds.Height);
                        canvas.Children.Add(rectangle);
                    }
                });
            }
        }

        #endregion Methods

        void IExtendedLifecycle.Loaded()
        {
            // Runs the same steps as the WPF Loaded event: enables rendering, re-hooks selection
            // and draws.
            DeckContentControl_Top_Base_Loaded(null, null);
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        /// <summary>
        /// Aborts any queued well fill. Setting Item to null runs ItemChanged, which unhooks
        /// RedrawNeeded from the old item.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_currentRenderThread != null)
            {
                _currentRenderThread.Abort();
                _currentRenderThread = null;
            }
            Item = null;
        }
    }
}
