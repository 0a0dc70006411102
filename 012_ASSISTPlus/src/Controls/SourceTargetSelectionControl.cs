using ASSIST_Plus.Attribute;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Helper;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Orientation = ASSIST_Plus.Library.Labware.Deck.Orientation;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Well picker of a pipetting step: shows the deck with the step's source, target and waste
    /// wells and lets the user edit one of these selections (CurrentSelection) on it. The wells are
    /// read from the step when the control is loaded and written back to the step whenever the
    /// user changes the selection or the spacing on a section. The print variant only shows them.
    /// </summary>
    [TemplatePart(Name = "PrintDeck", Type = typeof(DeckControl))]
    [TemplatePart(Name = "SelectionPanel", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Selection_Source", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Selection_Target", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Selection_Waste", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "SpacingSelection", Type = typeof(Selector))]
    public class SourceTargetSelectionControl : Control, IExtendedLifecycle, IDisposable
    {
        #region Fields

        /// <summary>
        /// The selections a step can hold on the deck and the step group each one is stored in.
        /// </summary>
        private static readonly Dictionary<WellSelection, StepAttributeGroupTypes> SELECTION_GROUPS = new Dictionary<WellSelection, StepAttributeGroupTypes>()
        {
            { WellSelection.Source, StepAttributeGroupTypes.Source },
            { WellSelection.Target, StepAttributeGroupTypes.Target },
            { WellSelection.Waste, StepAttributeGroupTypes.Waste },
        };

        private readonly bool _isPrint;
        private DeckControl _deckControl;
        private Selector _spacingSelection;
        private Deck _loadedDeck;

        /// <summary>
        /// Content of the section holding the current selection; its spacings are offered.
        /// </summary>
        private SectionContent _currentSectionContent;

        /// <summary>
        /// Set while the offered spacings are filled in, so that does not count as a choice.
        /// </summary>
        private bool _updatingSpacing;

        #endregion

        #region Constructors

        public SourceTargetSelectionControl() : this(false) { }

        /// <param name="isPrint">True shows the step's wells only, without the selection buttons.</param>
        public SourceTargetSelectionControl(bool isPrint)
        {
            _isPrint = isPrint;
            DefaultStyleKey = typeof(SourceTargetSelectionControl);
            Loaded += (o, e) => LoadSelection();
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CurrentDeckProperty = DependencyProperty.Register("CurrentDeck", typeof(Deck), typeof(SourceTargetSelectionControl));

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(Step), typeof(SourceTargetSelectionControl), new PropertyMetadata(StepChanged));

        public static readonly DependencyProperty CurrentSelectionProperty = DependencyProperty.Register("CurrentSelection", typeof(WellSelection), typeof(SourceTargetSelectionControl),
            new PropertyMetadata(WellSelection.Source, CurrentSelectionChanged));

        /// <summary>
        /// The deck to show; without one the deck of the current configuration is shown.
        /// </summary>
        public Deck CurrentDeck
        {
            get { return (Deck)GetValue(CurrentDeckProperty); }
            set { SetValue(CurrentDeckProperty, value); }
        }

        public Step Step
        {
            get { return (Step)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// The selection (Source, Target or Waste) the user edits on the deck.
        /// </summary>
        public WellSelection CurrentSelection
        {
            get { return (WellSelection)GetValue(CurrentSelectionProperty); }
            set { SetValue(CurrentSelectionProperty, value); }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates the well groups of a stored selection: one group per identifier well, each
        /// spanning the pipette's channels at the given spacing. A side with a fixed sample count
        /// (e.g. the single source of a repeat dispense) gets at most that many groups.
        /// </summary>
        public static List<WellGroup> CreateSelectedWellGroups(WellSelection wellSelection, StepTypes stepType, IDeckContent content, List<Pair<int, int>> wells, SpacingInformation spacing)
        {
            List<WellGroup> result = new List<WellGroup>();
            List<Well> wellInformations = content?.Wells?.WellInformations;

            if (wellInformations.IsNullOrEmpty() || wells.IsNullOrEmpty())
            {
                return result;
            }

            int sampleCount = GetSampleCount(stepType, wellSelection);
            foreach (Pair<int, int> coordinates in sampleCount > 0 ? wells.Take(sampleCount) : wells)
            {
                Well well = wellInformations.Find(w => w.CoordinatesCalc.Equals(coordinates));
                if (well != null)
                {
                    result.Add(new WellGroup(well, GetChannels(content, well.Orientation), spacing, wellSelection));
                }
            }

            return result;
        }

        /// <summary>
        /// The fixed number of wells a step type takes on one side, or -1 when the side is variable.
        /// </summary>
        private static int GetSampleCount(StepTypes stepType, WellSelection wellSelection)
        {
            TransferAttribute transfer = stepType.GetAttribute<TransferAttribute>();
            int count = 0;

            if (transfer != null)
            {
                count = wellSelection == WellSelection.Source ? transfer.SourceCount : wellSelection == WellSelection.Target ? transfer.TargetCount : 0;
            }

            return count > 0 ? count : -1;
        }

        /// <summary>
        /// A reservoir that has only one row in landscape orientation, or one column in portrait
        /// orientation, is selected in one-well groups; all other content in groups of the
        /// pipette's channel count.
        /// </summary>
        private static int GetChannels(IDeckContent content, Orientation? orientation)
        {
            int channels = Globals.Instance.CurrentConfig?.Pipette?.Channels ?? 1;

            if (content is Reservoir)
            {
                if ((orientation == Orientation.Portrait && content.Wells.CollumnCount > 1) ||
                    (orientation != Orientation.Portrait && content.Wells.RowCount > 1))
                {
                    return channels;
                }

                return 1;
            }

            return channels;
        }

        private static void StepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SourceTargetSelectionControl control && control.IsLoaded)
            {
                control.LoadSelection();
            }
        }

        private static void CurrentSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SourceTargetSelectionControl)?.UpdateSelectionState();
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _deckControl = GetTemplateChild("PrintDeck") as DeckControl;
            if (_deckControl != null)
            {
                // The print shows the wells only; on screen the user edits them.
                _deckControl.DeckControlType = _isPrint ? DeckControlType.Print : DeckControlType.Methods;
                _deckControl.WellSelectionMode = _isPrint ? SelectionMode.SourceTarget : SelectionMode.EditMode;
            }

            if (GetTemplateChild("SelectionPanel") is FrameworkElement selectionPanel)
            {
                selectionPanel.Visibility = _isPrint ? Visibility.Collapsed : Visibility.Visible;
            }

            foreach (KeyValuePair<WellSelection, StepAttributeGroupTypes> selection in SELECTION_GROUPS)
            {
                if (GetTemplateChild($"Selection_{selection.Key}") is ToggleButton button)
                {
                    WellSelection wellSelection = selection.Key;
                    button.Click += (o, e) => CurrentSelection = wellSelection;
                }
            }

            _spacingSelection = GetTemplateChild("SpacingSelection") as Selector;
            if (_spacingSelection != null)
            {
                _spacingSelection.SelectionChanged += SpacingSelection_SelectionChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the step's selections on the deck: every filled section loses its former
        /// selection, then the groups of each stored selection are created on its section.
        /// </summary>
        private void LoadSelection()
        {
            ApplyTemplate();

            Deck deck = CurrentDeck ?? Globals.Instance.CurrentConfig?.Deck;
            if (_deckControl == null || deck == null)
            {
                return;
            }

            UnhookSections();
            _loadedDeck = deck;
            _deckControl.Deck = deck;

            foreach (Section section in deck.Sections.Where(s => s.Content != null))
            {
                if (!_isPrint)
                {
                    section.SectionContent.SelectedWellsManuallyChanged += SectionContent_SelectedWellsManuallyChanged;
                    section.SectionContent.SelectedSpacingChanged += SectionContent_SelectedSpacingChanged;
                }

                section.SectionContent.SelectedWells.Clear();
                section.SectionContent.ClearPrevSelection();
                section.Content.CreateWells(section.ContentOrientation).ForEach(w => w.ResetState());
            }

            if (Step != null)
            {
                // The edited selection must be one the step has, e.g. the target of a mix.
                if (Step.GetValueGroup(SELECTION_GROUPS[CurrentSelection]) == null)
                {
                    WellSelection available = SELECTION_GROUPS.Keys.FirstOrDefault(s => Step.GetValueGroup(SELECTION_GROUPS[s]) != null);
                    if (available != WellSelection.None)
                    {
                        CurrentSelection = available;
                    }
                }

                foreach (KeyValuePair<WellSelection, StepAttributeGroupTypes> selection in SELECTION_GROUPS)
                {
                    StepAttributeGroup group = Step.GetValueGroup(selection.Value);
                    SelectionElement element = group?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection);
                    Section section = element != null ? deck.Sections.ElementAtOrDefault(element.DeckSection) : null;

                    if (section?.Content != null)
                    {
                        SpacingInformation spacing = GetSpacing(section, group);
                        List<WellGroup> wellGroups = CreateSelectedWellGroups(selection.Key, Step.Type, section.Content, element.Wells, spacing);
                        wellGroups.ForEach(wg => wg.IsSelected = true);
                        section.SectionContent.SelectedWells.AddRange(wellGroups);
                    }
                }
            }

            UpdateSelectionState();
        }

        /// <summary>
        /// The step's stored spacing if the section offers it, otherwise the first spacing the
        /// section offers for the current pipette.
        /// </summary>
        private SpacingInformation GetSpacing(Section section, StepAttributeGroup group)
        {
            SectionContent sectionContent = section.SectionContent;
            if (sectionContent.AvailableSpacing == null || !sectionContent.AvailableSpacing.Any())
            {
                sectionContent.CalcSpacing(Globals.Instance.CurrentConfig?.Pipette, section.ContentOrientation, section.Content);
            }

            SpacingInformation spacing = new SpacingInformation(group, section.Content.Wells, section.ContentOrientation);
            if (sectionContent.AvailableSpacing?.Any() == true && !sectionContent.AvailableSpacing.Contains(spacing))
            {
                spacing = sectionContent.AvailableSpacing.First();
            }

            return spacing;
        }

        /// <summary>
        /// Brings buttons, sample counts, the top views' selection brush and the offered spacings in
        /// line with CurrentSelection.
        /// </summary>
        private void UpdateSelectionState()
        {
            foreach (KeyValuePair<WellSelection, StepAttributeGroupTypes> selection in SELECTION_GROUPS)
            {
                if (GetTemplateChild($"Selection_{selection.Key}") is ToggleButton button)
                {
                    button.Visibility = Step?.GetValueGroup(selection.Value) != null ? Visibility.Visible : Visibility.Collapsed;
                    button.IsChecked = selection.Key == CurrentSelection;
                }
            }

            if (_loadedDeck == null || Step == null)
            {
                return;
            }

            int sampleCount = GetSampleCount(Step.Type, CurrentSelection);
            // Both sides equal: as many targets as there are sources.
            if (CurrentSelection == WellSelection.Target && Step.Type.GetAttribute<TransferAttribute>()?.BothSidesEqual == true)
            {
                int sources = Step.GetValueGroup(StepAttributeGroupTypes.Source)?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)?.Wells?.Count ?? 0;
                sampleCount = sources > 0 ? sources : -1;
            }

            StepAttributeGroup currentGroup = Step.GetValueGroup(SELECTION_GROUPS[CurrentSelection]);
            SelectionElement current = currentGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection);
            Section currentSection = current != null ? _loadedDeck.Sections.ElementAtOrDefault(current.DeckSection) : null;
            _currentSectionContent = currentSection?.Content != null ? currentSection.SectionContent : null;

            // The section holding the selection works with the selection's own spacing.
            if (_currentSectionContent != null)
            {
                _currentSectionContent.SelectedSpacing = GetSpacing(currentSection, currentGroup);
            }

            if (_spacingSelection != null)
            {
                _updatingSpacing = true;
                _spacingSelection.ItemsSource = _currentSectionContent?.AvailableSpacing;
                _spacingSelection.SelectedIndex = _currentSectionContent?.SelectedSpacingIndex ?? -1;
                _updatingSpacing = false;
            }

            foreach (Section section in _loadedDeck.Sections.Where(s => s.Content != null))
            {
                section.SectionContent.SampleCount = sampleCount;
            }

            // The top views are created by the section templates, so their brush is set once
            // those have been built.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (_deckControl?.Deck == null)
                {
                    return;
                }

                foreach (Section section in _deckControl.Deck.Sections.Where(s => s.Content != null))
                {
                    DeckContentControl_Top_Base contentItem = _deckControl.GetSectionControl(section)?.ContentItem;
                    if (contentItem != null)
                    {
                        contentItem.CurrentSelectionBrush = CurrentSelection;
                    }
                }
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Writes the current selection's groups on the given section back to the step, with a
        /// volume and heights per selected well. Deselecting every well of the selection on the
        /// section it is stored for clears it.
        /// </summary>
        private void WriteSelection(Section section)
        {
            StepAttributeGroup group = Step?.GetValueGroup(SELECTION_GROUPS[CurrentSelection]);
            if (group == null || _loadedDeck == null)
            {
                return;
            }

            int sectionIndex = _loadedDeck.Sections.IndexOf(section);
            SelectionElement stored = group.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
            List<Pair<int, int>> wells = section.SectionContent.SelectedWells
                .Where(wg => wg.IsSelected && wg.Selection == CurrentSelection && wg.IdentifierWell != null)
                .Select(wg => wg.IdentifierWell.CoordinatesCalc)
                .ToList();

            if (wells.Any())
            {
                group.SetValue(StepAttributeValueTypes.Selection,
                    new SelectionElement(sectionIndex, wells, section.SectionContent.SelectedSpacing?.Spacing ?? -1, stored.WorkingDirection));
                // New wells get the pipette's default volume, or 0 without pipette defaults.
                Pipette pipette = Globals.Instance.CurrentConfig?.Pipette;
                CopyContentContainer.InsertValues(null, wells, CurrentSelection, Step, pipette?.PipetteDefaults != null ? pipette : null);
            }
            else if (stored.DeckSection == sectionIndex)
            {
                group.SetValue(StepAttributeValueTypes.Selection, new SelectionElement());
            }

            UpdateSelectionState();
        }

        private void SpacingSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_updatingSpacing && _currentSectionContent != null && _spacingSelection.SelectedIndex >= 0)
            {
                _currentSectionContent.SelectedSpacingIndex = _spacingSelection.SelectedIndex;
            }
        }

        private Section GetSection(object sectionContent) => _loadedDeck?.Sections.FirstOrDefault(s => s.SectionContent == sectionContent);

        private void SectionContent_SelectedWellsManuallyChanged(object sender, EventArgs e)
        {
            Section section = GetSection(sender);
            if (section != null)
            {
                WriteSelection(section);
            }
        }

        /// <summary>
        /// A spacing chosen for the section holding the current selection rebuilds its groups with
        /// the new spacing.
        /// </summary>
        private void SectionContent_SelectedSpacingChanged(object sender, int index)
        {
            Section section = GetSection(sender);
            if (section?.SectionContent.SelectedSpacing != null)
            {
                _deckControl?.GetSectionControl(section)?.ContentItem?.ChangeSpacing(section.SectionContent.SelectedSpacing, CurrentSelection);
                WriteSelection(section);
            }
        }

        private void UnhookSections()
        {
            if (_loadedDeck != null)
            {
                foreach (Section section in _loadedDeck.Sections.Where(s => s.SectionContent != null))
                {
                    section.SectionContent.SelectedWellsManuallyChanged -= SectionContent_SelectedWellsManuallyChanged;
                    section.SectionContent.SelectedSpacingChanged -= SectionContent_SelectedSpacingChanged;
                }
            }
        }

        #endregion

        #region IExtendedLifecycle

        void IExtendedLifecycle.Loaded()
        {
            LoadSelection();
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            UnhookSections();
            _loadedDeck = null;
            _deckControl?.Dispose();
            BindingOperations.ClearAllBindings(this);
        }

        #endregion
    }
}
