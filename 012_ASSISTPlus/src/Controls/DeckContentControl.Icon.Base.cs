/*
 * Draws a deck icon for a plate-like labware item inside a templated WPF control. Setting Item
 * moves the RedrawNeeded subscription from the old item to the new one and redraws. Applying the
 * template and each RedrawNeeded event also redraw. A redraw sizes the control and has the item's
 * measurements build icon elements for its wells. It then replaces the bindings on the named
 * template parts so they use IconBindingMode, and positions those parts. Dispose clears bindings
 * and sets Item to null, which unsubscribes from the item.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using System;
using System.Windows.Controls;
using ASSIST_Plus.Utility;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// A base class for the icons of object contents on the deck.
    /// </summary>
    /// <typeparam name="T">Type of the displayed plate.</typeparam>
    
    [TemplatePart(Name = "Icon_Border",Type = typeof(Path))]//tag: template-element Icon_Border
    [TemplatePart(Name = "Icon_WellCount",Type = typeof(Viewbox))]//tag: template-element Icon_WellCount
    [TemplatePart(Name = "Icon_Canvas",Type = typeof(Canvas))]//tag: template-element Icon_Canvas
    [TemplatePart(Name = "Icon_WellShapePath",Type = typeof(Path))]//tag: template-element Icon_WellShapePath (Well Shape for Tube Holders)
    [TemplatePart(Name = "Icon_BottomShapePath",Type = typeof(Path))]//tag: template-element Icon_BottomShapePath (Well Shape for Tube Holders)
    public partial class DeckContentControl_Icon_Base<T,M> : UserControl, IDisposable, IExtendedLifecycle where T : PlateBase<M> where M : PlateMeasurements, new()
    {
        /// <summary>
        /// ItemChanged runs on every change of Item, including the change to null made by Dispose.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(T), typeof(DeckContentControl_Icon_Base<T,M>), new PropertyMetadata(ItemChanged));
        
        public T Item
        {
            get { return (T)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        
        /// <summary>
        /// This is read only when bindings are rebuilt, so a change takes effect at the next
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty IconBindingModeProperty = DependencyProperty.Register("IconBindingMode", typeof(BindingMode), typeof(DeckContentControl_Icon_Base<T,M>),new PropertyMetadata(BindingMode.Default));
        
        public BindingMode IconBindingMode
        {
            get { return (BindingMode)GetValue(IconBindingModeProperty); }
            set { SetValue(IconBindingModeProperty, value); }
        }

        /// <summary>
        /// GetTemplateChild returns null until the template is applied, so an Item set earlier is
        /// drawn again here to reach the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            CreateGraphic();
        }
        
        /// <summary>
        /// Moves the redraw subscription from the old item to the new one and draws the new item.
        /// </summary>
        static void ItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckContentControl_Icon_Base<T, M> control)
            {
                // Unsubscribing keeps a replaced item from redrawing this control; a null new
                // value only unsubscribes and does not redraw.
                if (e.OldValue is T oldItem)
                {
                    oldItem.RedrawNeeded -= control.Item_RedrawNeeded;
                }

                if (e.NewValue is T newItem)
                {
                    newItem.RedrawNeeded += control.Item_RedrawNeeded;
                    control.CreateGraphic();
                }
            }
        }

        void Item_RedrawNeeded(object sender, EventArgs e)
        {
            CreateGraphic();
        }
        
        void CreateGraphic()
        {
            // OnApplyTemplate can run before any Item is set, so drawing is skipped without one.
            if (Item != null) CreateIconGraphic();
        }
        
        void CreateIconGraphic()
        {
            // NaN means no explicit size was set, so the parent ContentControl's size is copied;
            // without such a parent, NaN stays and is passed to the measurements.
            if (Double.IsNaN(this.Width))
            {
                var parent = this.FindParent<ContentControl>();
               
                if (parent != null)
                {
                    this.Width = parent.Width;
                    this.Height = parent.Height;
                }
            }

            // The measurements are rebuilt for the current size before the template bindings below
            // are recreated.
            Item.Measurements.CreateIconElements(Item.Wells, Width, Height);

            Viewbox viewBoxWells = GetTemplateChild("Icon_WellCount") as Viewbox;
            if (viewBoxWells != null)
            {
                Label label = viewBoxWells.Child as Label;
                if (label != null)
                {
                    // A binding cannot be changed once in use, so it is replaced by a new one with
                    // only the old path and IconBindingMode; any other settings of the template
                    // binding are not carried over.
                    Binding b = BindingOperations.GetBinding(label, ContentProperty);
                    BindingOperations.ClearBinding(label, ContentProperty);
                    b = new Binding(b.Path.Path) { Mode = IconBindingMode };
                    BindingOperations.SetBinding(label, ContentProperty, b);
                }

                // The well-count box takes the full width and half the height, e.g. 80x60 gives
                // 80x30.
                viewBoxWells.Width = Width;
                viewBoxWells.Height = Height/2;
            }

            Path namesShape = GetTemplateChild("Icon_WellShapePath") as Path;
            if (namesShape != null)
            {
                Binding b = BindingOperations.GetBinding(namesShape, Path.DataProperty);
                BindingOperations.ClearBinding(namesShape, Path.DataProperty);
                b = new Binding(b.Path.Path) { Mode = IconBindingMode };
                BindingOperations.SetBinding(namesShape, Path.DataProperty, b);
                // The shape starts halfway down the canvas, e.g. Height 60 gives Top 30.
                Canvas.SetTop(namesShape, Height / 2);
            }
            
            Path wellBottomShape = GetTemplateChild("Icon_BottomShapePath") as Path;
            if (wellBottomShape != null)
            {
                Binding b = BindingOperations.GetBinding(wellBottomShape, Path.DataProperty);
                BindingOperations.ClearBinding(wellBottomShape, Path.DataProperty);
                b = new Binding(b.Path.Path) { Mode = IconBindingMode };
                BindingOperations.SetBinding(wellBottomShape, Path.DataProperty, b);
                Canvas.SetTop(wellBottomShape, Height / 2);
                // This places the shape's corner at the centre, e.g. 80x60 gives Left 40, Top 30.
                Canvas.SetLeft(wellBottomShape, Width / 2);
            }
            
            Path borderShape = GetTemplateChild("Icon_Border") as Path;
            if (borderShape != null)
            {
                Binding b = BindingOperations.GetBinding(borderShape, Path.DataProperty);
                BindingOperations.ClearBinding(borderShape, Path.DataProperty);
                b = new Binding(b.Path.Path) { Mode = IconBindingMode };
                // The border only gets its binding rebuilt; it is not positioned.
                BindingOperations.SetBinding(borderShape, Path.DataProperty, b);
            }
        }
        #region IExtendedLifeCycle Members
        /// <summary>
        /// Both lifecycle hooks are empty; redraws come only from the template, Item changes and
        /// RedrawNeeded.
        /// </summary>
        void IExtendedLifecycle.Loaded() { }
        void IExtendedLifecycle.Unloaded() { }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            // Bindings are cleared first, so the null assignment below sets a local value; it
            // fires ItemChanged, which removes the RedrawNeeded handler.
            BindingOperations.ClearAllBindings(this);
            Item.DisposeIfNotNull();
            Item = null;
        }
        #endregion
    }

}
