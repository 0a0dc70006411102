using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Simulation {
    /// <summary>
    /// Reads the positions, volumes and settings of a <see cref="Step"/> for the instruction factories.
    /// </summary>
    public static class StepExtensions {

        #region PipettePosition

        /// <summary>
        /// Returns one position per source well with its volume, or null when the source section holds no labware.
        /// </summary>
        public static IEnumerable<Tuple<PipettePosition, int>> GetSourcesWithVolume(this Step step, Deck deck) {
            var volumes = GetVolumes(step);
            return GetPositions(step, deck, StepAttributeGroupTypes.Source)?.Select((p, i) => Tuple.Create(p, volumes.ElementAtOrDefault(i))).ToList();
        }

        /// <summary>
        /// Returns one position per target well with its volume, or null when the target section holds no labware.
        /// </summary>
        public static IEnumerable<Tuple<PipettePosition, int>> GetTargetsWithVolume(this Step step, Deck deck) {
            var volumes = GetVolumes(step);
            return GetPositions(step, deck, StepAttributeGroupTypes.Target)?.Select((p, i) => Tuple.Create(p, volumes.ElementAtOrDefault(i))).ToList();
        }

        /// <summary>
        /// Returns one position per target well, or null when the target section holds no labware.
        /// </summary>
        public static IEnumerable<PipettePosition> GetTargets(this Step step, Deck deck) {
            return GetPositions(step, deck, StepAttributeGroupTypes.Target);
        }

        /// <summary>
        /// Returns the first source well, or null.
        /// </summary>
        public static PipettePosition GetSource(this Step step, Deck deck) {
            return GetPositions(step, deck, StepAttributeGroupTypes.Source)?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first target well, or null.
        /// </summary>
        public static PipettePosition GetTarget(this Step step, Deck deck) {
            return GetPositions(step, deck, StepAttributeGroupTypes.Target)?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first waste well, or null.
        /// </summary>
        public static PipettePosition GetWaste(this Step step, Deck deck) {
            return GetPositions(step, deck, StepAttributeGroupTypes.Waste)?.FirstOrDefault();
        }

        /// <summary>
        /// Returns one position per manual volume element (all its wells) with its volume, ordered by
        /// section, then volume, like <see cref="AssistConfigExtensions.GetSpacingChannels"/>. Elements
        /// on a section without labware are left out; null when the step has no manual volumes.
        /// </summary>
        public static IEnumerable<Tuple<PipettePosition, int>> GetManualFillingSource(this Step step, Deck deck) {
            var elements = step.GetValueGroup(StepAttributeGroupTypes.ManualVolume)?.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume);
            if (elements == null || deck == null) {
                return null;
            }

            var result = new List<Tuple<PipettePosition, int>>();
            foreach (var element in elements.OrderBy(i => i.Section).ThenBy(v => v.Volume)) {
                var section = deck.Sections.ElementAtOrDefault(element.Section);
                if (section?.Content != null) {
                    var wells = (element.WellCoordinates ?? new List<Pair<int, int>>()).Select(w => Tuple.Create(w.Item1, w.Item2)).ToList();
                    result.Add(Tuple.Create(new PipettePosition(section, wells, element.ColorIndex), element.Volume));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns one position per selected well of the group, or null when the group has no section
        /// with labware.
        /// </summary>
        private static List<PipettePosition> GetPositions(Step step, Deck deck, StepAttributeGroupTypes groupType) {
            var group = step.GetValueGroup(groupType);
            var section = deck?.GetConfigDeckSection(group);
            if (section?.Content == null) {
                return null;
            }

            var wells = group.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)?.Wells ?? new List<Pair<int, int>>();
            return wells.Select(w => new PipettePosition(section, w.Item1, w.Item2)).ToList();
        }

        /// <summary>
        /// Returns the volumes in the order of the wells they belong to: the source wells of a
        /// MultiAspirate, the target wells of the other types. A well without volume gets 0.
        /// </summary>
        private static List<int> GetVolumes(Step step) {
            var volumeSide = step.Type == StepTypes.MultiAspirate ? StepAttributeGroupTypes.Source : StepAttributeGroupTypes.Target;
            var wells = step.GetValueGroup(volumeSide)?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)?.Wells ?? new List<Pair<int, int>>();
            var volumes = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();

            return wells.Select(w => volumes.FirstOrDefault(v => Equals(v?.Well, w))?.Volume ?? 0).ToList();
        }

        #endregion

        #region LevelingConfiguration

        public static IEnumerable<LevelingConfiguration> GetAspirationLeveling(this Step step) {
            return GetLeveling(step, StepAttributeGroupTypes.Aspiration);
        }

        public static IEnumerable<LevelingConfiguration> GetDispenseLeveling(this Step step) {
            return GetLeveling(step, StepAttributeGroupTypes.Dispense);
        }

        public static IEnumerable<LevelingConfiguration> GetSourceMixLeveling(this Step step) {
            return GetLeveling(step, StepAttributeGroupTypes.SourceMix);
        }

        public static IEnumerable<LevelingConfiguration> GetTargetMixLeveling(this Step step) {
            return GetLeveling(step, StepAttributeGroupTypes.TargetMix);
        }

        /// <summary>
        /// Returns one leveling per waste well, starting and ending at the waste height.
        /// </summary>
        public static IEnumerable<LevelingConfiguration> GetWasteLeveling(this Step step) {
            var group = step.GetValueGroup(StepAttributeGroupTypes.Waste);
            if (group == null) {
                return new List<LevelingConfiguration>();
            }

            var height = group.GetValue<int>(StepAttributeValueTypes.WasteHeight);
            var wells = group.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)?.Wells ?? new List<Pair<int, int>>();
            return wells.Select(w => new LevelingConfiguration(w, height, height)).ToList();
        }

        /// <summary>
        /// Returns one leveling per height element of the group in stored order (one per volume);
        /// elements without a well are left out.
        /// </summary>
        private static List<LevelingConfiguration> GetLeveling(Step step, StepAttributeGroupTypes groupType) {
            var heights = step.GetValueGroup(groupType)?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
            return heights.Where(h => h?.Well != null).Select(h => new LevelingConfiguration(h.Well, h.StartHeight, h.EndHeight)).ToList();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Returns the source mix, or null when it is off.
        /// </summary>
        public static MixConfiguration GetSourceMixConfiguration(this Step step) {
            return GetMixConfiguration(step, StepAttributeGroupTypes.SourceMix);
        }

        /// <summary>
        /// Returns the target mix, or null when it is off.
        /// </summary>
        public static MixConfiguration GetTargetMixConfiguration(this Step step) {
            return GetMixConfiguration(step, StepAttributeGroupTypes.TargetMix);
        }

        private static MixConfiguration GetMixConfiguration(Step step, StepAttributeGroupTypes groupType) {
            var group = step.GetValueGroup(groupType);
            if (group == null || !group.GetValue<bool>(StepAttributeValueTypes.MixActive)) {
                return null;
            }

            return new MixConfiguration(group.GetValue<int>(StepAttributeValueTypes.MixCycles), group.GetValue<int>(StepAttributeValueTypes.MixPause), group.GetValue<int>(StepAttributeValueTypes.MixVolume));
        }

        /// <summary>
        /// Returns the tip touch at the target; <see cref="TipTouchConfiguration.None"/> when it is off.
        /// </summary>
        public static TipTouchConfiguration GetTipTouch(this Step step) {
            var group = step.GetValueGroup(StepAttributeGroupTypes.TipTouchTarget);
            if (group == null || !group.GetValue<bool>(StepAttributeValueTypes.TipTouchActive)) {
                return TipTouchConfiguration.None;
            }

            var height = group.GetValue<int>(StepAttributeValueTypes.TipTouchHeight);
            // true: touch on the liquid, false: on the side of the well.
            return group.GetValue<bool>(StepAttributeValueTypes.TipTouchType)
                ? new TipTouchConfiguration(height)
                : new TipTouchConfiguration(height, group.GetValue<int>(StepAttributeValueTypes.TipTouchDistance));
        }

        /// <summary>
        /// Returns the tip change with the dispense type of the step; <see cref="TipChangeConfiguration.None"/>
        /// when the step has no tips.
        /// </summary>
        public static TipChangeConfiguration GetTipChange(this Step step) {
            var group = step.GetValueGroup(StepAttributeGroupTypes.Tips);
            if (group == null) {
                return TipChangeConfiguration.None;
            }

            var dispenseType = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<bool>(StepAttributeValueTypes.DispenseType) ?? false;
            return new TipChangeConfiguration(group.GetValue<string>(StepAttributeValueTypes.TipChange), dispenseType);
        }

        public static LastAspirationBackToType GetLastAspirationBackToType(this Step step) {
            var value = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo);
            return Enum.TryParse(value, out LastAspirationBackToType result) ? result : LastAspirationBackToType.Tip;
        }

        public static LastDispenseType GetLastDispenseType(this Step step) {
            var value = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<string>(StepAttributeValueTypes.LastDispenseType);
            return Enum.TryParse(value, out LastDispenseType result) ? result : LastDispenseType.Source;
        }

        public static int GetFirstDispenseVolume(this Step step) {
            return step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<int>(StepAttributeValueTypes.FirstDispenseVolume) ?? 0;
        }

        public static int GetLastDispenseVolume(this Step step) {
            return step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume) ?? 0;
        }

        #endregion
    }
}
