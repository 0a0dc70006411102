/*
 * Edits the manual volumes of a step. It reads the volume list and the per-section spacing list
 * from the step's ManualVolume group and draws each volume as selected well groups on the current
 * configuration's deck. Both click handlers write new lists back with SetValue and then call
 * LoadVolumes, which clears every occupied section before rebuilding it, so after each edit the
 * deck shows the stored lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ASSIST_Plus.Controls;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Utils;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for ManualVolumeView.xaml: the manual volumes of a manual filling step
    /// (DataContext). Wells highlighted on the deck get the entered volume as a new manual volume,
    /// drawn in its own colour.
    /// </summary>
    public partial class ManualVolumeView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public ManualVolumeView()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Null when the DataContext is not a Step; the two lists below then read as new empty
        /// lists.
        /// </summary>
        private StepAttributeGroup ManualVolumeGroup => (DataContext as Step)?.GetValueGroup(StepAttributeGroupTypes.ManualVolume);

        /// <summary>
        /// The handlers copy these with ToList and store new lists through SetValue rather than
        /// changing a read list in place.
        /// </summary>
        private List<ManualVolumeElement> Volumes =>
            ManualVolumeGroup?.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume) ?? new List<ManualVolumeElement>();

        /// <summary>
        /// AddVolume_Click keeps one pair per section by removing the old pair first; LoadVolumes
        /// takes the first pair whose Item2 matches, and -1 when none does.
        /// </summary>
        private List<Pair<int, int>> Spacings =>
            ManualVolumeGroup?.GetValue<List<Pair<int, int>>>(StepAttributeValueTypes.ManualSpacing) ?? new List<Pair<int, int>>();

        #endregion
        #region Methods

        /// <summary>
        /// Shows the deck with the wells of each manual volume of the step, coloured by the
        /// volume's colour index (Item1 of a manual spacing is the spacing, Item2 the section).
        /// </summary>
        private void LoadVolumes()
        {
            Deck deck = Globals.Instance.CurrentConfig?.Deck;
            int channels = Globals.Instance.CurrentConfig?.Pipette?.Channels ?? 1;
            ManualDeck.Deck = deck;
            VolumeList.ItemsSource = Volumes;
            // The deck control and the list are set before this check, so without a deck the list
            // still shows the volumes.
            if (deck == null)
            {
                return;
            }

            // Each occupied section is cleared first; without this, groups of a deleted volume
            // would stay in SelectedWells.
            foreach (Section section in deck.Sections.Where(s => s.Content != null))
            {
                section.SectionContent.SelectedWells.Clear();
                section.SectionContent.ClearPrevSelection();
                section.Content.CreateWells(section.ContentOrientation).ForEach(w => w.ResetState());
                section.SectionContent.SampleCount = -1;
            }

            foreach (ManualVolumeElement volume in Volumes)
            {
                // An index past the end of Sections, or a section without content, skips that
                // volume instead of throwing.
                Section section = deck.Sections.ElementAtOrDefault(volume.Section);
                if (section?.Content == null)
                {
                    continue;
                }

                int spacingValue = Spacings.FirstOrDefault(s => s.Item2 == volume.Section)?.Item1 ?? -1;
                var spacing = new SpacingInformation(spacingValue, section.Content.Wells, section.ContentOrientation);
                var brush = WellColorConverter.CreateColorBrush(WellSelection.ManualFilling, volume.ColorIndex);
                foreach (Pair<int, int> coordinates in volume.WellCoordinates ?? new List<Pair<int, int>>())
                {
                    var wellGroup = new WellGroup(coordinates, section.Content.Wells, channels, spacing, WellSelection.ManualFilling, brush) { IsSelected = true };
                    if (wellGroup.IdentifierWell != null)
                    {
                        section.SectionContent.SelectedWells.Add(wellGroup);
                    }
                }
            }

            // The top views are created by the section templates, so they draw manual filling
            // once those have been built.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // deck is the local read at load time and is captured by the closure, so the
                // callback works on that deck even if the configuration changes first.
                foreach (Section section in deck.Sections.Where(s => s.Content != null))
                {
                    DeckContentControl_Top_Base contentItem = ManualDeck.GetSectionControl(section)?.ContentItem;
                    if (contentItem != null)
                    {
                        contentItem.CurrentSelectionBrush = WellSelection.ManualFilling;
                    }
                }
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// The wells highlighted on each section become one new manual volume of that section with
        /// the entered volume (µl); the section's spacing is stored with it.
        /// </summary>
        private void AddVolume_Click(object sender, RoutedEventArgs e)
        {
            StepAttributeGroup group = ManualVolumeGroup;
            Deck deck = Globals.Instance.CurrentConfig?.Deck;
            // Stripping the unit lets an entry like "25 µl" parse. Trying the current culture and
            // then the invariant one accepts "2.5" under a culture with a decimal comma.
            string text = VolumeInput.Text.Replace("µl", string.Empty).Trim();
            if (group == null || deck == null ||
                !(double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _) ||
                  double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                return;
            }

            // The TryParse calls only gate this step; the converter produces the stored integer
            // volume from the text.
            int volume = (int)new DataValueToVolumeConverter().ConvertBack(text, typeof(int), null, CultureInfo.CurrentCulture);
            List<ManualVolumeElement> volumes = Volumes.ToList();
            List<Pair<int, int>> spacings = Spacings.ToList();

            foreach (Section section in deck.Sections.Where(s => s.Content != null))
            {
                // Only highlighted groups that are not yet selected count, so wells that
                // LoadVolumes already selected for an existing volume are not taken again. A
                // section without any such groups adds nothing.
                List<WellGroup> highlighted = section.SectionContent.SelectedWells
                    .Where(g => g.IsHighlighted && !g.IsSelected && g.IdentifierWell != null).ToList();
                if (!highlighted.Any())
                {
                    continue;
                }

                int sectionIndex = deck.Sections.IndexOf(section);
                // Colours continue from the highest index: with indexes 0 and 2 in use the new
                // volume gets 3, and with no volumes it gets 0. Because volumes grows inside the
                // loop, two sections in one click get different colours.
                int colorIndex = volumes.Any() ? volumes.Max(v => v.ColorIndex) + 1 : 0;
                // The position of the section in deck.Sections is stored, and LoadVolumes resolves
                // it again with ElementAtOrDefault.
                volumes.Add(new ManualVolumeElement(highlighted.Select(g => g.IdentifierWell.CoordinatesCalc).ToList(), sectionIndex, volume)
                {
                    ColorIndex = colorIndex
                });

                // The section's selected spacing comes first, then the first highlighted group's
                // spacing, else -1.
                int spacing = section.SectionContent.SelectedSpacing?.Spacing ?? highlighted.First().Spacing?.Spacing ?? -1;
                spacings.RemoveAll(s => s.Item2 == sectionIndex);
                spacings.Add(new Pair<int, int>(spacing, sectionIndex));
            }

            group.SetValue(StepAttributeValueTypes.ManualSpacing, spacings);
            group.SetValue(StepAttributeValueTypes.ManualVolume, volumes);
            LoadVolumes();
        }

        /// <summary>
        /// Removes a manual volume; a section without manual volumes loses its spacing too.
        /// </summary>
        private void DeleteVolume_Click(object sender, RoutedEventArgs e)
        {
            StepAttributeGroup group = ManualVolumeGroup;
            // The volume comes from the clicked element's DataContext, the list row it belongs to;
            // any other sender does nothing.
            if (group == null || !((sender as FrameworkElement)?.DataContext is ManualVolumeElement removed))
            {
                return;
            }

            List<ManualVolumeElement> volumes = Volumes.Where(v => !ReferenceEquals(v, removed)).ToList();
            // Spacing pairs stay only for sections that still have a volume.
            group.SetValue(StepAttributeValueTypes.ManualSpacing, Spacings.Where(s => volumes.Any(v => v.Section == s.Item2)).ToList());
            group.SetValue(StepAttributeValueTypes.ManualVolume, volumes);
            LoadVolumes();
        }

        void IExtendedLifecycle.Loaded()
        {
            LoadVolumes();
            ((IExtendedLifecycle)ManualDeck).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)ManualDeck).Unloaded();
        }

        public void Dispose()
        {
            ManualDeck.DisposeIfNotNull();
            VolumeList.ItemsSource = null;
        }

        #endregion
    }
}
