/*
 * Abstract base for the interactive top view of a deck item. It holds the current selection mode
 * and selection, and resolves from the DataContext the section whose selected wells it edits. It
 * rebuilds selected well groups when their spacing changes and tears down child well controls on
 * disposal. Subclasses supply the handlers for changes to the current and previous step's selected
 * wells.
 */
namespace ASSIST_Plus.Controls
{
    #region Using statements

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Controls;
    using Library.Enums;
    using Extensions;
    using Library.Labware;
    using Library.Labware.BaseObjects;
    using Library.Labware.Deck;
    using Library.Steps;
    using Utility;

    #endregion

    /// <summary>
    /// Basis-Control für die interaktive Deck-Ansicht
    /// </summary>
    [TemplatePart(Name = "TopView_Outer_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "TopView_Inner_Canvas", Type = typeof(Canvas))]
    [DebuggerDisplay("Name: {Item.Name}")]
    public abstract class DeckContentControl_Top_Base : UserControl, IDisposable
    {
        #region Constants
        public const int MAX_FONT_SIZE = 35;
        #endregion
        #region Constructor

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CurrentSelectioBrushProperty =
            DependencyProperty.Register("CurrentSelectionBrush", typeof(WellSelection), typeof(DeckContentControl_Top_Base));

        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("CurrentSelectionMode", typeof(SelectionMode?),
                typeof(DeckContentControl_Top_Base), new PropertyMetadata(null));


        /// <summary>
        /// The property is nullable with a null default, so reading it before any assignment yields
        /// SourceTarget rather than null.
        /// </summary>
        public SelectionMode CurrentSelectionMode
        {
            get { return (SelectionMode?)GetValue(SelectionModeProperty) ?? SelectionMode.SourceTarget; }
            set { SetValue(SelectionModeProperty, value); }
        }

        public WellSelection CurrentSelectionBrush
        {
            get { return (WellSelection)GetValue(CurrentSelectioBrushProperty); }
            set { SetValue(CurrentSelectioBrushProperty, value); }
        }

        #endregion
        public DeckControlType DeckControlType
        {
            get;
            set;
        }

        /// <summary>
        /// A Section DataContext gives its own content. A Step gives the content of the first
        /// section of the current configuration's deck, or null if there is no section. Anything
        /// else gives null.
        /// </summary>
        public SectionContent SectionContent => (DataContext as Section)?.SectionContent ??
                                              ((DataContext as Step != null)
                                                  ? Globals.Instance.CurrentConfig.Deck.Sections.ElementAtOrDefault(0)?.SectionContent
                                                  : null);

        #region Methods

        /// <summary>
        /// Replaces every selected group that has the given selection with a new group at the same
        /// identifier well using the new spacing. It returns without change when the spacing is
        /// null, no wells are selected, the inner canvas template part is missing, no group has
        /// that selection, or the first such group already has the new spacing.
        /// </summary>
        public void ChangeSpacing(SpacingInformation newSpacing, WellSelection currentSelection)
        {
            if (newSpacing == null) return;

            if (SectionContent?.SelectedWells == null || !SectionContent.SelectedWells.Any() ||
                !(GetTemplateChild("TopView_Inner_Canvas") is Canvas)) return;

            var wellsToRemove =
                SectionContent.SelectedWells.Where(w => w.Selection == currentSelection).ToList();

            var wellsToAdd = new List<WellGroup>();

            // Only the first matching group's spacing is compared against newSpacing.
            if (!wellsToRemove.Any() || wellsToRemove.FirstOrDefault().Spacing.Equals(newSpacing)) return;

            bool wellsChanged = false;

            wellsToRemove.ForEach(wellGroup =>
            {
                wellGroup.IsSelected = false;
                wellGroup.IsHighlighted = false;
                wellGroup.Selection = WellSelection.None;
            });

            foreach (var item in wellsToRemove)
            {
                bool isSelected = true;
                bool isHighlighted = false;
                item.IsSelected = false;
                item.IsHighlighted = false;
                item.Selection = WellSelection.None;
                // The new group keeps the old group's channel count, fill brush and IsPrevious,
                // and is always selected and not highlighted.
                var well = new WellGroup(item.IdentifierWell, item.ChannelCount, newSpacing,
                    currentSelection, item.FillBrush)
                {
                    IsSelected = isSelected,
                    IsPrevious = item.IsPrevious,
                    IsHighlighted = isHighlighted
                };

                wellsToAdd.Add(well);

                // For example, an 8-channel group whose new layout covers only 6 wells sets the
                // flag; the groups are still replaced, and a 10-second warning is shown.
                if (well.Wells.Count != well.ChannelCount) wellsChanged = true;
            }

            if (wellsChanged)
            {
                Globals.Instance.Notify(ControlExtensions.GetLocalizedString("Validation_Deck_InvalidSelection"),
                    TimeSpan.FromSeconds(10));
            }

            wellsToRemove.ForEach(item => SectionContent.SelectedWells.Remove(item));
            wellsToAdd.ForEach(item => SectionContent.SelectedWells.Add(item));

            // SelectedSpacing changes only when the changed selection is the one currently active.
            if (CurrentSelectionBrush == currentSelection)
            { SectionContent.SelectedSpacing = newSpacing; }
        }

        public virtual void Dispose()
        {
            var innerCanvas = GetTemplateChild("TopView_Inner_Canvas") as Canvas;

            if (innerCanvas != null)
            {
                // The children are copied to a list first because the loop removes them from the
                // collection it would otherwise be enumerating.
                foreach (
                    var control in
                    innerCanvas.Children.OfType<WellControl>().ToList())
                {
                    control.Dispose();
                    innerCanvas.Children.Remove(control);
                }
            }

            BindingOperations.ClearAllBindings(this);
            // With DataContext cleared, SectionContent resolves to null from here on.
            DataContext = null;
        }

        protected void InvokeSelectedWellsChanged()
        {
            // SectionContent must resolve here; the event is raised with it as sender and null
            // arguments.
            SectionContent.SelectedWellsManuallyChanged?.Invoke(SectionContent, null);
        }

        protected abstract void PrevStepSelectedWells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
        protected abstract void SelectedWells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
        #endregion
    }
}
