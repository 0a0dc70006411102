/*
 * Draws the manual volumes of a filling step onto a deck for printing. LoadVolumes runs when the
 * control is loaded, and again through the IExtendedLifecycle Loaded hook. It takes the PrintDeck
 * part from the template and picks the deck: CurrentDeck, or else the current configuration's
 * deck. It then empties the selection of every filled section on that deck. Finally it adds one
 * selected single-well group per coordinate of each ManualVolumeElement, so the deck's section
 * contents hold the result.
 */
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Print view of a manual filling step: the deck with the wells of every manual volume drawn
    /// in the colour of that volume.
    /// </summary>
    [TemplatePart(Name = "PrintDeck", Type = typeof(DeckControl))]
    public class ManualVolumePrintControl : Control, IExtendedLifecycle
    {
        public static readonly DependencyProperty CurrentDeckProperty = DependencyProperty.Register("CurrentDeck", typeof(Deck), typeof(ManualVolumePrintControl));

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(Step), typeof(ManualVolumePrintControl));

        public ManualVolumePrintControl()
        {
            // The default style keyed by this type supplies the template that must contain the
            // PrintDeck part.
            DefaultStyleKey = typeof(ManualVolumePrintControl);
            // LoadVolumes clears before it adds, so running it from both this event and the
            // lifecycle hook rebuilds the selection instead of doubling it.
            Loaded += (o, e) => LoadVolumes();
        }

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
        /// Replaces the selection of every filled section by one single-well group per well of the
        /// step's manual volumes, coloured by the volume's colour index.
        /// </summary>
        private void LoadVolumes()
        {
            // GetTemplateChild finds PrintDeck only after the template is applied, so it is forced
            // here in case layout has not done it yet.
            ApplyTemplate();

            Deck deck = CurrentDeck ?? Globals.Instance.CurrentConfig?.Deck;
            // Without the template part or a deck nothing is drawn and the sections keep their old
            // selection.
            if (!(GetTemplateChild("PrintDeck") is DeckControl deckControl) || deck == null)
            {
                return;
            }

            deckControl.Deck = deck;

            foreach (Section section in deck.Sections.Where(s => s.Content != null))
            {
                section.SectionContent.SelectedWells.Clear();
                section.SectionContent.ClearPrevSelection();
                section.Content.CreateWells(section.ContentOrientation).ForEach(w => w.ResetState());
            }

            // A missing step, group or value gives an empty list, so the sections are only
            // cleared.
            List<ManualVolumeElement> volumes = Step?.GetValueGroup(StepAttributeGroupTypes.ManualVolume)?.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume)
                                                ?? new List<ManualVolumeElement>();

            foreach (ManualVolumeElement volume in volumes)
            {
                // volume.Section is an index into deck.Sections: an index out of range or an empty
                // section skips that volume.
                Section section = deck.Sections.ElementAtOrDefault(volume.Section);
                if (section?.Content == null)
                {
                    continue;
                }

                var brush = WellColorConverter.CreateColorBrush(WellSelection.ManualFilling, volume.ColorIndex);
                var spacing = new SpacingInformation(-1, section.Content.Wells, section.ContentOrientation);

                foreach (Pair<int, int> coordinates in volume.WellCoordinates ?? new List<Pair<int, int>>())
                {
                    // Size 1 makes each coordinate its own group, and every group shares the brush
                    // of its volume.
                    var wellGroup = new WellGroup(coordinates, section.Content.Wells, 1, spacing, WellSelection.ManualFilling, brush) { IsSelected = true };
                    if (wellGroup.IdentifierWell != null)
                    {
                        section.SectionContent.SelectedWells.Add(wellGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Unloaded holds nothing to release, so only Loaded does work.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            LoadVolumes();
        }

        void IExtendedLifecycle.Unloaded()
        {
        }
    }
}
