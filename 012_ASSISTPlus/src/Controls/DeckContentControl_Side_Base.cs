/*
 * Draws a side view of one deck item by sizing two template canvases to the item's measured height
 * and width. Drawing happens in CreateGraphic only when two flags are both set: _renderGrafic,
 * which is set once the control has loaded, and _shouldRenderGrafic, which is set by a DataContext
 * change or by the item's RedrawNeeded event. Assigning Item moves the RedrawNeeded subscription
 * to the new item and requests a draw at once. Orientation picks which footprint dimension becomes
 * the width, and ShowSingleItem switches to single-item dimensions.
 */
namespace ASSIST_Plus.Controls
{
    #region Using statements

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Extensions;
    using Interface;
    using Library.Labware;
    using Library.Labware.BaseObjects;
    using Library.Labware.Deck;
    using Library.Steps;
    using Utility;
    using Orientation = Library.Labware.Deck.Orientation;

    #endregion

    [TemplatePart(Name = "SideView_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "SideView_Root", Type = typeof(Canvas))]
    public partial class DeckContentControl_Side_Base<T, W, M> : DeckContentControl_Side_Base, IDisposable, IExtendedLifecycle
        where T : DeckContentBase<W, M>
        where W : WellConfigurationBase, new()
        where M : Measurements<W>, new()
    {
        #region Constructor

        public DeckContentControl_Side_Base()
        {
            // Subclasses replace this key with their own type, so their own style and template are
            // used.
            DefaultStyleKey = typeof(DeckContentControl_Side_Base<T, W, M>);
            Tag = this;

            Loaded += DeckContentControl_Side_Base_Loaded;

            // Only marks a redraw as pending; nothing is drawn until the next Loaded or
            // RedrawNeeded call reaches CreateGraphic.
            DataContextChanged += (o, e) => { _shouldRenderGrafic = true; };
        }

        #endregion

        #region Dependency Properties

        public static new readonly DependencyProperty InfoDataProperty =
            DependencyProperty.Register("InfoData", typeof(StepAttributeGroup),
                typeof(DeckContentControl_Top_Base<T, W, M>), new PropertyMetadata(null));

        public new StepAttributeGroup InfoData
        {
            get { return (StepAttributeGroup)GetValue(InfoDataProperty); }
            set { SetValue(InfoDataProperty, value); }
        }

        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register("Item", typeof(T), typeof(DeckContentControl_Side_Base<T, W, M>),
                new PropertyMetadata(ItemChanged));

        public T Item
        {
            get { return (T)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public static readonly DependencyProperty IsAspirationProperty =
            DependencyProperty.Register("IsAspiration", typeof(bool), typeof(DeckContentControl_Top_Base<T, W, M>),
                new PropertyMetadata(true));

        public bool IsAspiration
        {
            get { return (bool)GetValue(IsAspirationProperty); }
            set { SetValue(IsAspirationProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DeckContentControl_Top_Base<T, W, M>),
                new PropertyMetadata(Orientation.Landscape));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is Visibility.Visible, and the identifier
        /// margin in CreateGraphic applies unless this is set otherwise.
        /// </summary>
        public static readonly DependencyProperty PlateIdentifierVisibilityProperty =
            DependencyProperty.Register("PlateIdentifierVisibility", typeof(Visibility),
                typeof(DeckContentControl_Side_Base<T, W, M>));

        public Visibility PlateIdentifierVisibility
        {
            get { return (Visibility)GetValue(PlateIdentifierVisibilityProperty); }
            set { SetValue(PlateIdentifierVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ShowSingleItemProperty =
            DependencyProperty.Register("ShowSingleItem", typeof(bool), typeof(DeckContentControl_Top_Base<T, W, M>),
                new PropertyMetadata(false));

        public bool ShowSingleItem
        {
            get { return (bool)GetValue(ShowSingleItemProperty); }
            set { SetValue(ShowSingleItemProperty, value); }
        }

        #endregion

        #region Event Handlers

        #region Private members

        /// <summary>
        /// Also called from IExtendedLifecycle.Loaded with null arguments, which this handler never
        /// reads.
        /// </summary>
        private void DeckContentControl_Side_Base_Loaded(object sender, RoutedEventArgs e)
        {
            // Enables drawing from now on; a redraw requested before loading is carried out here.
            _renderGrafic = true;
            CreateGraphic();
        }

        /// <summary>
        /// Moves the redraw subscription from the old item to the new one and draws the new item.
        /// </summary>
        private static void ItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckContentControl_Side_Base<T, W, M> control)
            {
                if (e.OldValue is T oldItem)
                {
                    // Detaching keeps RedrawNeeded from a replaced item from redrawing this
                    // control.
                    oldItem.RedrawNeeded -= control.Item_RedrawNeeded;
                }

                if (e.NewValue is T newItem)
                {
                    newItem.RedrawNeeded += control.Item_RedrawNeeded;
                    // Requests a draw for the new item right away; before loading, this only
                    // leaves the pending flag set.
                    control.Item_RedrawNeeded(newItem, EventArgs.Empty);
                }
            }
        }

        private void Item_RedrawNeeded(object sender, EventArgs e)
        {
            _shouldRenderGrafic = true;
            CreateGraphic();
        }

        protected bool _renderGrafic;
        protected bool _shouldRenderGrafic;

        #endregion

        #endregion

        #region Methods

        #region Private members

        private void CreateGraphic()
        {
            // A null Item or Measurements, an unloaded control, or no pending request makes this
            // call do nothing.
            if (Item != null && Item.Measurements != null && _renderGrafic && _shouldRenderGrafic)
            {
                // The request is consumed before the template parts are looked up, so if they are
                // missing, nothing is sized until another request arrives.
                _shouldRenderGrafic = false;
                var viewRoot = GetTemplateChild("SideView_Root") as Canvas;
                var viewCanvas = GetTemplateChild("SideView_Canvas") as Canvas;

                var height = Item.Measurements.Height;
                double width;

                // Landscape uses FootprintLength as the width and Portrait uses FootprintWidth;
                // any other value throws, even when ShowSingleItem would replace the width anyway.
                switch (Orientation)
                {
                    case Orientation.Landscape:
                        width = Item.Measurements.FootprintLength;
                        break;
                    case Orientation.Portrait:
                        width = Item.Measurements.FootprintWidth;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Orientation", Orientation,
                            $"Die Orientierung '{Orientation}' wird für die Seitenansicht von '{GetType().Name}' nicht unterstützt.");
                }

                if (viewRoot != null && viewCanvas != null)
                {
                    if (ShowSingleItem)
                    {
                        // CalculateMeasurements runs before SingleFootprintLength and SingleHeight
                        // are read, so those values reflect the current wells; in this mode the
                        // width no longer depends on Orientation.
                        Item.Measurements.CalculateMeasurements(Item.Wells, true);
                        width = Item.Measurements.SingleFootprintLength;
                        height = Item.Measurements.SingleHeight;
                    }
                    else
                    {
                        Item.Measurements.CalculateMeasurements(Item.Wells);
                    }

                    // Both canvases get the same size, with height and width taken directly from
                    // the measured values.
                    viewCanvas.Height = viewRoot.Height = height;
                    viewCanvas.Width = viewRoot.Width = width;
                }

                if (PlateIdentifierVisibility == Visibility.Visible && viewRoot != null)
                {
                    // Shifts the root right by a pixel amount computed from the size of the item's
                    // wells; the other three margins are zero.
                    viewRoot.Margin = new Thickness(Measurements.CalcPixel(Item.Wells.Size), 0, 0, 0);
                }
            }
        }

        #endregion

        #region IExtendedLifecycle

        void IExtendedLifecycle.Loaded()
        {
            // Runs the same path as the WPF Loaded event, so a lifecycle call enables drawing and
            // performs any pending draw.
            DeckContentControl_Side_Base_Loaded(null, null);
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);
            Item.DisposeIfNotNull();
            // Setting Item to null raises ItemChanged, which detaches the RedrawNeeded handler
            // from the disposed item.
            Item = null;

            InfoData.DisposeIfNotNull();
            InfoData = null;
        }

        #endregion

        #endregion
    }
}
