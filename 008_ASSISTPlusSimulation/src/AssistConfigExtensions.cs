/*
 * Derives pipette channel configurations for a step from the simulation config. The source, target
 * and waste lookups each read one attribute group of the step, find the matching deck section and
 * pair the pipette's channel count with the well spacing computed for that section's labware. The
 * manual-spacing lookup instead builds one configuration per manual volume entry, tagged with a
 * deck section index.
 */
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Simulation {
    public static class AssistConfigExtensions {

        #region ChannelConfiguration

        public static ChannelConfiguration GetSourceChannels(this AssistConfig config, Step step) {
            StepAttributeGroup stepGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
            return GetChannelConfiguration(config, stepGroup);
        }

        public static List<Pair<ChannelConfiguration, int>> GetSpacingChannels(this AssistConfig config, Step step) {
            StepAttributeGroup stepGroup = step.GetValueGroup(StepAttributeGroupTypes.ManualVolume);
            return GetSpacingChannelConfiguration(config, stepGroup);
        }

        public static ChannelConfiguration GetTargetChannels(this AssistConfig config, Step step) {
            StepAttributeGroup stepGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
            return GetChannelConfiguration(config, stepGroup);
        }

        public static ChannelConfiguration GetWasteChannels(this AssistConfig config, Step step) {
            StepAttributeGroup stepGroup = step.GetValueGroup(StepAttributeGroupTypes.Waste);
            return GetChannelConfiguration(config, stepGroup);
        }

        /// <summary>
        /// Returns null when the group maps to no deck section or that section holds no labware, so
        /// callers of the three public lookups must handle a missing configuration.
        /// </summary>
        private static ChannelConfiguration GetChannelConfiguration(AssistConfig config, StepAttributeGroup stepGroup) {
            var deckSection = config.Deck.GetConfigDeckSection(stepGroup);
            if (deckSection?.Content != null) {
                var spacingInformation = new SpacingInformation(stepGroup, deckSection.Content.Wells, deckSection.ContentOrientation);
                return new ChannelConfiguration(config.Pipette.Channels, spacingInformation.WellDiff);
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list when no manual spacing is set; otherwise each volume in one
        /// section gets its own pair.
        /// </summary>
        private static List<Pair<ChannelConfiguration, int>> GetSpacingChannelConfiguration(AssistConfig config, StepAttributeGroup stepGroup) {
            var result = new List<Pair<ChannelConfiguration, int>>();

            var manualVolumeList = stepGroup.GetValue<List<Pair<int, int>>>(StepAttributeValueTypes.ManualSpacing);
            if (manualVolumeList != null) {
                // Sorting by section and then volume fixes the output order: volumes in sections
                // 2, 0, 2 give the section 0 entry first, then both section 2 entries.
                var manualSpacing = stepGroup.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume).OrderBy(i => i.Section).ThenBy(v => v.Volume);

                foreach (var vol in manualSpacing) {
                    var spacingWell = manualVolumeList.FirstOrDefault(i => i.Item2 == vol.Section);

                    if (spacingWell != null) {
                        // Item2 is both the section key matched above and an index into the deck's
                        // sections; an index past the end or an empty section adds nothing.
                        var section = config.Deck.Sections.ElementAtOrDefault(spacingWell.Item2);
                        if (section?.Content != null) {
                            var spacingInformation = new SpacingInformation(spacingWell.Item1, section.Content.Wells, section.ContentOrientation);
                            result.Add(new Pair<ChannelConfiguration, int>(new ChannelConfiguration(config.Pipette.Channels, spacingInformation.WellDiff), spacingWell.Item2));
                        }
                    }
                    else {
                        // A volume whose section has no spacing pair gets a zero-channel
                        // placeholder tagged with section 0.
                        result.Add(new Pair<ChannelConfiguration, int>(new ChannelConfiguration(0, 0), 0));
                    }
                }
            }
            return result;
        }

        #endregion

    }
}
