/*
 * Displays one deck section, forwards a click on an unselected section, and keeps a separate
 * styled border on the surrounding footprint canvas in step with the section's selection. Applying
 * the template hooks Loaded, Unloaded and the content presenter's ContentChanged, and enables the
 * hosted content item only when the owning DeckControl allows section selection and is not in
 * simulation. Loaded adds a Border carrying the Section as DataContext and IsSelected as Tag to
 * the canvas named "DeckControl_Footprint"; Unloaded and Dispose remove it again. In preview mode,
 * IsSelected changes look that border up by its Section and update its Tag. Mouse enter and leave
 * set the IsMouseOver flag on the section group that contains this section.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Deck;
using System.Windows;
using System.Windows.Controls;
using ASSIST_Plus.Utility;
using Shapes = System.Windows.Shapes;
using System.Windows.Input;
using System;
using System.Windows.Data;
using System.Linq;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Only SectionContent is read from the template; the BackgroundBorder used at runtime is built
    /// in code on Loaded and lives on the footprint canvas, not inside this control.
    /// </summary>
    [TemplatePart(Name = "BackgroundBorder", Type = typeof(Border))]
    [TemplatePart(Name = "SectionContent", Type = typeof(ContentPresenterExtended))]
    [TemplatePart(Name = "EdgeBorder", Type = typeof(Border))]
    public sealed class DeckSectionControl : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Footprint canvas found on Loaded and reused by IsSelectedChanged, Unloaded and Dispose;
        /// it stays null until Loaded runs and is reset by Dispose.
        /// </summary>
        private Canvas _deckCanvas;

        #endregion

        #region Properties

        /// <summary>
        /// Non-null only from Loaded until Unloaded or Dispose; the null check on Loaded keeps a
        /// repeated Loaded from adding a second border.
        /// </summary>
        public Border BackgroundBorder { get; private set; }

        #endregion

        public DeckSectionControl()
        {
            DefaultStyleKey = typeof(DeckSectionControl);
        }

        #region Content

        /// <summary>
        /// Read from the template on every access, so it is null before the template is applied or
        /// when the content is not a DeckContentControl_Top_Base.
        /// </summary>
        public DeckContentControl_Top_Base ContentItem => (GetTemplateChild("SectionContent") as ContentPresenterExtended)?.Content as DeckContentControl_Top_Base;

        /// <summary>
        /// Looked up on every access rather than cached, so it follows the control's current
        /// position in the tree.
        /// </summary>
        public DeckControl DeckControl => this.FindParent<DeckControl>();

        #endregion

        #region Section Dependency Property

        public static readonly DependencyProperty SectionProperty = DependencyProperty.Register("Section", typeof(Section), typeof(DeckSectionControl));

        public Section Section
        {
            get { return (Section)GetValue(SectionProperty); }
            set { SetValue(SectionProperty, value); }
        }

        #endregion

        #region IsSelected cumstom Dependency Property

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeckSectionControl), new PropertyMetadata(IsSelectedChanged));

        public event EventHandler<RoutedEventArgs> SectionSelected;

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Loaded += DeckSectionControl_Loaded;
            Unloaded += DeckSectionControl_Unloaded;

            // ContentChanged reapplies the enabled rule when the presenter's content is replaced
            // after the template is applied.
            if (GetTemplateChild("SectionContent") is ContentPresenterExtended sectionContentPresenter)
            {
                sectionContentPresenter.ContentChanged += SectionContentPresenter_ContentChanged;
            }

            if (ContentItem != null && DeckControl != null)
            {
                // Both conditions must hold: with CanSelectSection true but DeckControlType
                // Simulation, the content item is disabled.
                ContentItem.IsEnabled = DeckControl.CanSelectSection && DeckControl.DeckControlType != DeckControlType.Simulation;
            }
        }

        public void DeckSectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            _deckCanvas = this.FindParent<Canvas>("DeckControl_Footprint");

            if (_deckCanvas != null)
            {
                // With neither flag set no border is created, and Unloaded and Dispose then have
                // nothing to remove.
                if (DeckControl.ShowEmptySections || DeckControl.ShowPreviewMode)
                {
                    if (BackgroundBorder == null)
                    {
                        // DataContext = Section is the key IsSelectedChanged uses to find this
                        // border again; Tag carries the selection state known at creation time.
                        BackgroundBorder = new Border()
                        {
                            Name = "BackgroundBorder",
                            Style = FindResource("BackgroundBorderStyle") as Style,
                            DataContext = Section,
                            Tag = IsSelected,
                        };

                        _deckCanvas.Children.Add(BackgroundBorder);
                        // A Z-index of 1 draws the border above canvas children left at the
                        // default of 0.
                        Panel.SetZIndex(BackgroundBorder, 1);
                    }
                }
            }
        }

        private void DeckSectionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_deckCanvas != null && DeckControl != null)
            {
                if (DeckControl.ShowEmptySections || DeckControl.ShowPreviewMode)
                {
                    if (BackgroundBorder != null)
                    {
                        _deckCanvas.Children.Remove(BackgroundBorder);
                        // Cleared so that the next Loaded creates and adds a fresh border.
                        BackgroundBorder = null;
                    }
                }
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (DeckControl != null)
            {
                if ((DeckControl.Deck?.SectionGroups.IsNullOrEmpty() == false) && DeckControl.GroupAreaVisibility == Visibility.Visible && DeckControl.DeckControlType != DeckControlType.Simulation)
                {
                    // The first group containing this section is used; a section that belongs to
                    // no group changes nothing.
                    SectionGroup sg = DeckControl.Deck.SectionGroups.FirstOrDefault(group => group.Sections.Contains(Section));
                    if (sg != null)
                    {
                        // IsMouseOver takes the strings "true" and "false", not a bool.
                        sg.IsMouseOver = "true";
                    }
                }
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (DeckControl != null)
            {
                if ((DeckControl.Deck?.SectionGroups.IsNullOrEmpty() == false) && DeckControl.GroupAreaVisibility == Visibility.Visible && DeckControl.DeckControlType != DeckControlType.Simulation)
                {
                    SectionGroup sg = DeckControl.Deck.SectionGroups.FirstOrDefault(group => group.Sections.Contains(Section));
                    if (sg != null)
                    {
                        sg.IsMouseOver = "false";
                    }
                }
            }
        }

        private void SectionContentPresenter_ContentChanged(object sender, RoutedEventArgs e)
        {
            if (ContentItem != null && DeckControl != null)
            {
                ContentItem.IsEnabled = DeckControl.CanSelectSection && DeckControl.DeckControlType != DeckControlType.Simulation;
            }
        }

        private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckSectionControl control)
            {
                if (e.NewValue is bool isSelected)
                {
                    // DeckControl is null while the control is outside the deck's tree, and then
                    // no border is updated.
                    if (control.DeckControl?.ShowPreviewMode == true)
                    {
                        if (control._deckCanvas != null)
                        {
                            // The border is matched by Equals against the current Section, and the
                            // first match wins.
                            Border borderToChange = control._deckCanvas.Children
                                .OfType<Border>()
                                .FirstOrDefault(b => b.DataContext != null && b.DataContext.Equals(control.Section));
                            if (borderToChange != null)
                            {
                                borderToChange.Tag = control.IsSelected;
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Bindings are removed before Section is set to null below, so that assignment lands
            // as a plain local value.
            BindingOperations.ClearAllBindings(this);
            // Falls back to a fresh lookup when Loaded never ran and _deckCanvas was never set.
            Canvas footprintCanvas = _deckCanvas != null ? _deckCanvas : this.FindParent<Canvas>("DeckControl_Footprint");
            if (footprintCanvas != null)
            {
                if (BackgroundBorder != null)
                {
                    footprintCanvas.Children.Remove(BackgroundBorder);
                    BackgroundBorder = null;
                }
                // Also takes the control itself off the canvas; this has no effect when the
                // control is not a direct child there.
                footprintCanvas.Children.Remove(this);
            }
            _deckCanvas = null;
            Section = null;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // The event fires only for an unselected section; this control never sets IsSelected
            // itself.
            if (!IsSelected)
            {
                SectionSelected?.Invoke(this, e);
            }
        }

        #endregion
    }
}
