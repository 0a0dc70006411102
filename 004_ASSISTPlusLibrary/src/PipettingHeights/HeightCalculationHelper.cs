/*
 * Computes per-well start and end pipetting heights for a step's aspiration, dispense and mix
 * groups. It also keeps each group's minimum bottom distance inside a range set by well depth and
 * tip length. CalculateStepHeights picks the height groups to process and resolves each group's
 * deck section, optionally swapping in virtual content. For each group it gets the allowed range
 * from GetElementRange, reconciles the per-well list with GetAndInitHeightValues, adjusts it in
 * CalculateHeights and writes it back as the Heights value. UpdateSafetyBottomDistance on a
 * configuration clamps bottom distances before recalculating every step, and height changes from
 * liquid volume are scaled by the shared HeightModFactor on Instance.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.PipettingHeights
{
    /// <summary>
    /// Extension and helper methods; the only stored state is the lazily created Instance holder,
    /// and everything else flows through the step attribute groups and the deck configuration
    /// passed in.
    /// </summary>
    public static class HeightCalculationHelper
    {
        #region Constants

        /// <summary>
        /// Maximum additional height above the labware for pipetting heights
        /// </summary>
        public const int MAX_FROM_TOP = 500;

        #endregion

        /// <summary>
        /// Backing field for Instance; null until Instance is first read.
        /// </summary>
        private static ModFactorDummy _instance;

        /// <summary>
        /// Created on first access and shared by every calculation in this class, so changing
        /// HeightModFactor on it changes how far volume changes move all later calculated heights.
        /// </summary>
        public static ModFactorDummy Instance => _instance ?? (_instance = new ModFactorDummy());


        /// <summary>
        /// Calculates the pipetting heights for all heights of the step.
        /// </summary>
        /// <param name="step">The step containing the heights.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="validationType">Type of the validation.</param>
        /// <param name="changedContentSection">The section and a virtual changed content section.</param>
        public static void CalculateStepHeights(this Step step, AssistConfig config, StepAttributeValueTypes validationType, Tuple<Section, IDeckContent> changedContentSection = null)
        {
            // Delay, manual filling and message steps have no pipetting heights, so the method
            // does nothing for them.
            if (step.Type != StepTypes.Delay && step.Type != StepTypes.ManualFilling && step.Type != StepTypes.ManualFilling_First && step.Type != StepTypes.Message)
            {
                List<StepAttributeGroupTypes> heightTypes = new List<StepAttributeGroupTypes>();

                // The changed value type decides which height groups need recalculating: a
                // dispense volume change affects aspiration and dispense heights, a mix volume
                // change affects only the mix heights, and selection or height changes affect all
                // four groups.
                switch (validationType)
                {
                    case StepAttributeValueTypes.DispenseVolume:
                        heightTypes.Add(StepAttributeGroupTypes.Aspiration);
                        heightTypes.Add(StepAttributeGroupTypes.Dispense);
                        break;

                    case StepAttributeValueTypes.MixVolume:
                        heightTypes.Add(StepAttributeGroupTypes.SourceMix);
                        heightTypes.Add(StepAttributeGroupTypes.TargetMix);
                        break;
                    case StepAttributeValueTypes.Selection:
                    case StepAttributeValueTypes.Heights:
                        heightTypes = new List<StepAttributeGroupTypes>
                        {
                            StepAttributeGroupTypes.Aspiration,
                            StepAttributeGroupTypes.Dispense,
                        StepAttributeGroupTypes.SourceMix,
                        StepAttributeGroupTypes.TargetMix
                };
                        break;
                    // Any other value type is unexpected here: with a debugger attached execution
                    // stops, and in every case all four groups are recalculated as a fallback.
                    default:
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        heightTypes = new List<StepAttributeGroupTypes>
                        {
                            StepAttributeGroupTypes.Aspiration,
                            StepAttributeGroupTypes.Dispense,
                            StepAttributeGroupTypes.SourceMix,
                            StepAttributeGroupTypes.TargetMix
                        };
                        break;
                }


                // Each group is resolved and calculated on its own, so the order of heightTypes
                // does not change the results.
                foreach (StepAttributeGroupTypes heightType in heightTypes)
                {
                    StepAttributeGroup heightGroup = step.GetValueGroup(heightType);
                    StepAttributeGroup sectionGroup = null;
                    // Aspiration and source mix heights belong to the source section, dispense and
                    // target mix heights to the target section; a mix group whose MixActive is not
                    // true keeps a null sectionGroup, which makes the private overload skip it.
                    switch (heightType)
                    {
                        case StepAttributeGroupTypes.Aspiration:
                            sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                            break;
                        case StepAttributeGroupTypes.SourceMix:
                            if (heightGroup?.GetValue<bool>(StepAttributeValueTypes.MixActive) == true)
                            {
                                sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                            }
                            break;
                        case StepAttributeGroupTypes.Dispense:
                            sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
                            break;
                        case StepAttributeGroupTypes.TargetMix:
                            if (heightGroup?.GetValue<bool>(StepAttributeValueTypes.MixActive) == true)
                            {
                                sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
                            }
                            break;
                    }

                    // The section group's selection decides which deck section is used, and that
                    // section's content is what the heights are computed against.
                    Section section = config.Deck.GetConfigDeckSection(sectionGroup);
                    IDeckContent sectionContent = section?.Content;
                    // A caller can pass a section together with content not yet placed on it, so
                    // heights can be computed for a proposed labware change; the override applies
                    // only to groups whose resolved section equals Item1.
                    if (changedContentSection != null)
                    {
                        if (changedContentSection.Item1?.Equals(section) ?? false)
                        {
                            sectionContent = changedContentSection.Item2;
                        }
                    }

                    // One call per height group; each call writes only its own group's Heights
                    // value.
                    CalculateStepHeights(step,
                                         config,
                                         heightType,
                                         heightGroup,
                                         sectionGroup,
                                         section,
                                         sectionContent);
                }
            }
        }

        /// <summary>
        /// Computes and stores the height list of one height group. It does nothing unless the
        /// height group, section group, section, content and deck are all present. The range from
        /// GetElementRange seeds the per-well list, because new or too-low entries start at the
        /// range's bottom. It then bounds every start and end height in CalculateHeights, and the
        /// result replaces the group's Heights value.
        /// </summary>
        private static void CalculateStepHeights(Step step,
                                                 AssistConfig config,
                                                 StepAttributeGroupTypes heightType,
                                                 StepAttributeGroup heightGroup,
                                                 StepAttributeGroup sectionGroup,
                                                 Section section,
                                                 IDeckContent sectionContent)
        {
            if (heightGroup != null
                && sectionGroup != null
                && section != null
                && sectionContent != null
                && config.Deck != null)
            {
                (int elementBottomHeight, int elementHeight) elementHeightRange = GetElementRange(step,
                                                                                                   heightGroup,
                                                                                                   section,
                                                                                                   sectionContent,
                                                                                                   config);
                int elementBottomHeight = elementHeightRange.elementBottomHeight;
                int elementHeight = elementHeightRange.elementHeight;

                // Tip travel decides in CalculateHeights whether end heights follow the liquid
                // level or simply equal the start heights.
                bool tipTravel = heightGroup.GetValue<bool>(StepAttributeValueTypes.TipTravel);
                // Mix groups always count as the mix height configuration; other groups read their
                // HeightConfigType flag.
                bool heightConfigType = heightType == StepAttributeGroupTypes.SourceMix
                                           || heightType == StepAttributeGroupTypes.TargetMix
                                           || heightGroup.GetValue<bool>(StepAttributeValueTypes.HeightConfigType);

                // Passing the range's bottom as the minimum means newly created entries and stored
                // entries below it start at the lowest allowed height.
                List<HeightElement> heightValues = GetAndInitHeightValues(step,
                                                                          heightGroup,
                                                                          sectionGroup,
                                                                          elementBottomHeight);
                CalculateHeights(heightValues,
                                 step,
                                 heightType,
                                 section,
                                 tipTravel,
                                 heightConfigType,
                                 elementBottomHeight,
                                 elementHeight,
                                 config.Pipette.Channels);

                // Writes the adjusted list back as the group's Heights value.
                heightGroup.SetValue(StepAttributeValueTypes.Heights, heightValues);
            }
        }

        /// <summary>
        /// Updates the safety distance of all heights in the complete configuration.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public static void UpdateSafetyBottomDistance(this AssistConfig config)
        {
            // Does nothing for a null configuration or one without steps.
            if (config != null && !config.Steps.IsNullOrEmpty())
            {
                foreach (Step step in config.Steps)
                {
                    // Bottom distances are clamped first because GetElementRange reads
                    // WellBottomMinHeight; recalculating with the Heights value type then
                    // processes all four height groups.
                    step.UpdateSafetyBottomDistance(config);
                    // if heights got loaded from and old not yet updated config, heights have to be calculated
                    step.CalculateStepHeights(config, StepAttributeValueTypes.Heights);
                }
            }
        }

        /// <summary>
        /// Updates the safety distance of all heights of the step.
        /// </summary>
        /// <param name="step">The step containing the heights.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="changedContentSection">The section and a virtual changed content section.</param>
        public static void UpdateSafetyBottomDistance(this Step step, AssistConfig config, Tuple<Section, IDeckContent> changedContentSection = null)
        {
            // Same step type filter as CalculateStepHeights; only the aspiration and dispense
            // groups are clamped, and mix groups reuse those values when their ranges are
            // computed.
            if (step.Type != StepTypes.Delay && step.Type != StepTypes.ManualFilling && step.Type != StepTypes.ManualFilling_First && step.Type != StepTypes.Message)
            {
                List<StepAttributeGroupTypes> heightTypes = new List<StepAttributeGroupTypes>();

                heightTypes.Add(StepAttributeGroupTypes.Aspiration);
                heightTypes.Add(StepAttributeGroupTypes.Dispense);
                foreach (StepAttributeGroupTypes heightType in heightTypes)
                {
                    StepAttributeGroup heightGroup = step.GetValueGroup(heightType);
                    StepAttributeGroup sectionGroup = null;
                    switch (heightType)
                    {
                        case StepAttributeGroupTypes.Aspiration:
                            sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                            break;
                        case StepAttributeGroupTypes.Dispense:
                            sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
                            break;
                    }

                    // Section lookup and the virtual content override work as in
                    // CalculateStepHeights, so a proposed content change can be checked before it
                    // is placed.
                    Section section = config.Deck.GetConfigDeckSection(sectionGroup);
                    IDeckContent sectionContent = section?.Content;
                    if (changedContentSection != null)
                    {
                        if (changedContentSection.Item1?.Equals(section) ?? false)
                        {
                            sectionContent = changedContentSection.Item2;
                        }
                    }

                    UpdateSafetyBottomDistance(config,
                                               heightGroup,
                                               sectionGroup,
                                               sectionContent);
                }
            }
        }

        /// <summary>
        /// Clamps one group's WellBottomMinHeight into the range from GetBottomDistanceRange and
        /// writes it only when it was outside that range. Example: well depth 40 and tip length 30
        /// give the range 10 to 540, so a stored 5 becomes 10, 600 becomes 540, and 25 is left
        /// untouched.
        /// </summary>
        private static void UpdateSafetyBottomDistance(AssistConfig config,
                                                       StepAttributeGroup heightGroup,
                                                       StepAttributeGroup sectionGroup,
                                                       IDeckContent sectionContent)
        {
            // Unlike the height calculation, this needs only the section content and not the
            // section itself.
            if (heightGroup != null
                && sectionGroup != null
                && sectionContent != null
                && config.Deck != null)
            {
                (int minDistanceFromTopFloor, int maxValue) heightRange = GetBottomDistanceRange(config, sectionContent);
                int minDistanceFromTopFloor = heightRange.minDistanceFromTopFloor;
                int maxValue = heightRange.maxValue;

                int elementMinDistance = heightGroup.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight);

                if (elementMinDistance < minDistanceFromTopFloor 
                    || elementMinDistance > maxValue)
                {
                    // Moves an out-of-range value to the nearest bound.
                    int newDistance = Math.Max(minDistanceFromTopFloor,
                                               Math.Min(elementMinDistance, maxValue));
                    heightGroup.SetValue(StepAttributeValueTypes.WellBottomMinHeight, newDistance);
                }
            }
        }

        /// <summary>
        /// Gets the range of pipetting heights for the height specified by heightGroup and sectionGroup
        /// </summary>
        /// <param name="step">The step</param>
        /// <param name="heightGroup">The height group</param>
        /// <param name="config">The configuration.</param>
        /// <returns>The ranges of the pipetting heights</returns>
        public static (int elementBottomHeight, int elementHeight) GetElementRange(Step step, StepAttributeGroup heightGroup, AssistConfig config)
        {
            if (config != null)
            {
                StepAttributeGroup sectionGroup = null;
                // Waste heights use their own group as the section selector, while aspiration,
                // dispense and mix groups use the step's source or target group; any other type
                // leaves sectionGroup null.
                switch (heightGroup.Type)
                {
                    case StepAttributeGroupTypes.Aspiration:
                    case StepAttributeGroupTypes.SourceMix:
                        sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                        break;
                    case StepAttributeGroupTypes.Dispense:
                    case StepAttributeGroupTypes.TargetMix:
                        sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
                        break;
                    case StepAttributeGroupTypes.Waste:
                        sectionGroup = heightGroup;
                        break;
                }

                // Uses the section's own content, so no virtual content override applies here.
                Section section = config.Deck?.GetConfigDeckSection(sectionGroup);
                if (section != null)
                {
                    return GetElementRange(step,
                                           heightGroup,
                                           section,
                                           section.Content,
                                           config);
                }
            }

            // A null configuration or a section that cannot be resolved gives the empty range (0,
            // 0).
            return (0, 0);
        }

        /// <summary>
        /// Createse the Range for min distance and max value as tuple.
        /// </summary>
        /// <param name="config">The Configuration.</param>
        /// <param name="sectionContent">Content of the section.</param>
        /// <returns>Range for minDistance from tip/floor and max value.</returns>
        public static (int minDistanceFromTopFloor, int maxValue) GetBottomDistanceRange(AssistConfig config,
                                                                                 IDeckContent sectionContent)
        {
            // Starts at 0, so wells no deeper than the tip, or a missing tip or well definition,
            // impose no lower bound.
            int minDistanceFromTopFloor = 0;
            if (sectionContent?.Wells != null)
            {
                // Only the part of the well depth beyond the tip length becomes the minimum; for
                // example, depth 40 with tip length 30 gives 10, while depth 25 gives 0.
                if (config?.Tip != null && sectionContent.Wells.Depth > config.Tip.LengthMM)
                {
                    minDistanceFromTopFloor = sectionContent.Wells.Depth - config.Tip.LengthMM;
                }
            }
            // The upper bound is the well depth plus MAX_FROM_TOP, so a depth of 40 allows at most
            // 540; without content it is 500.
            int maxValue = (sectionContent?.Wells.Depth ?? 0) + MAX_FROM_TOP;
            return (minDistanceFromTopFloor, maxValue);
        }

        /// <summary>
        /// Calculates the height values for all the given elements.
        /// </summary>
        /// <param name="heightElements">The element containing the step data for all wells.</param>
        /// <param name="step">The step.</param>
        /// <param name="heightType">Type of the height specified by heightGroup and sectionGroup</param>
        /// <param name="section">The section.</param>
        /// <param name="tipTravel">if set to <c>true</c> tipTravel is checked.</param>
        /// <param name="heightConfigType">if set to <c>true</c> a mix is behind this height.</param>
        /// <param name="elementBottomHeight">The minimum element height = bottom distance to floor.</param>
        /// <param name="elementHeight">The maximum element height = deck height + section depth + max additional height.</param>
        public static void CalculateHeights(this List<HeightElement> heightElements,
                                            Step step,
                                            StepAttributeGroupTypes heightType,
                                            Section section,
                                            bool tipTravel,
                                            bool heightConfigType,
                                            int elementBottomHeight,
                                            int elementHeight,
                                            int channels)
        {
            // Does nothing for an empty list, a null step or a section without content.
            if (!heightElements.IsNullOrEmpty()
                && step != null)
            {
                if (section?.Content != null)
                {
                    // Absolute level that the filling heights of Well are measured from: content
                    // height minus well depth plus section depth, so 15, 10 and 5 give 10. It is
                    // subtracted before CalculateFillingVolume and added back after
                    // CalculateFillingHeight.
                    int height = section.Content.Measurements.HeightMM
                                    - section.Content.Wells.Depth
                                    + section.Depth;

                    // With tip travel each element gets an end height that follows the liquid
                    // level after its volume change; without it, the end height equals the start
                    // height.
                    if (tipTravel)
                    {
                        // State carried from one element to the next for chained start heights:
                        // the previous element's start height and its volume change.
                        int previousHeight = 0;
                        int previousVolume = 0;
                        bool start = true;
                        foreach (HeightElement element in heightElements)
                        {
                            // IndexOf gives the element's first position, which pairs it with the
                            // volume entry at the same index.
                            int? liquidvolumeChange = GetVolumeChange(step, element, heightElements.IndexOf(element), channels, heightType, section.Content, section.ContentOrientation);
                            // Elements without a volume change keep both heights unchanged and are
                            // not clamped in this branch.
                            if (liquidvolumeChange != null)
                            {
                                // For repeat dispense aspirations and multi-aspirate dispenses,
                                // each start height after the first is derived from the level the
                                // previous operation left, not from the stored value.
                                if (((step.Type == StepTypes.RepeatDispense && heightType == StepAttributeGroupTypes.Aspiration)
                                    || (step.Type == StepTypes.MultiAspirate && heightType == StepAttributeGroupTypes.Dispense)))
                                {
                                    // The first element with a volume change keeps its stored
                                    // start height, clamped into range, and anchors the chain.
                                    if (start)
                                    {
                                        if (element.StartHeight < elementBottomHeight || element.StartHeight > elementHeight)
                                        {
                                            element.StartHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                            element.StartHeight));
                                        }
                                        start = false;
                                        previousHeight = element.StartHeight;
                                        previousVolume = (int)liquidvolumeChange;
                                    }
                                    else
                                    {
                                        // Converts the previous start height to a volume and adds
                                        // the previous change, which is negative for aspiration.
                                        // Converting back gives the level the previous operation
                                        // left behind.
                                        int volume = Well.CalculateFillingVolume(section.Content.Wells, previousHeight - height) + previousVolume;
                                        int height2 = Well.CalculateFillingHeight(section.Content.Wells, volume) + height;
                                        // The drop from the previous level is scaled by
                                        // HeightModFactor and truncated to an int; with levels 30
                                        // and 26, factor 1 gives a start of 26 and factor 0.5
                                        // gives 28.
                                        double heightOffset = (previousHeight - height2) * Instance.HeightModFactor;
                                        height2 = previousHeight - (int)heightOffset;
                                        // Clamping after the scaling keeps a chained start inside
                                        // the element range even when the level would fall below
                                        // the bottom limit.
                                        element.StartHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                           height2));
                                        previousHeight = element.StartHeight;
                                        previousVolume = (int)liquidvolumeChange;
                                    }

                                }
                                else
                                {
                                    // Other groups keep their stored start height, moved into the
                                    // range only when it lies outside.
                                    if (element.StartHeight < elementBottomHeight || element.StartHeight > elementHeight)
                                    {
                                        element.StartHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                            element.StartHeight));
                                    }
                                }
                                //hole tatsächlichen Wert aus Step + Anpassung um start, bzw. vorderen Höhe
                                int volume2 = Well.CalculateFillingVolume(section.Content.Wells, element.StartHeight - height) + (int)liquidvolumeChange;
                                // The end height is the level after this element's own volume
                                // change, derived from its start height the same way chained start
                                // heights are derived.
                                int height3 = Well.CalculateFillingHeight(section.Content.Wells, volume2) + height;

                                // The end moves from the start by the scaled difference; an
                                // aspiration or mix change is negative, so the end lies below the
                                // start.
                                double heightOffset2 = (height3 - element.StartHeight) * Instance.HeightModFactor;
                                height3 = element.StartHeight + (int)heightOffset2;
                                // Clamped into the same range, so an end level that would drop
                                // under the bottom limit stops at it.
                                element.EndHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                            height3));
                            }
                        }
                    }
                    else
                    {
                        // Without tip travel the chained start heights are still computed for the
                        // same step and group combinations, but end heights do not follow the
                        // liquid.
                        int previousHeight = 0;
                        int previousVolume = 0;
                        bool start = true;
                        foreach (HeightElement element in heightElements)
                        {
                            if (((step.Type == StepTypes.RepeatDispense && heightType == StepAttributeGroupTypes.Aspiration)
                                    || (step.Type == StepTypes.MultiAspirate && heightType == StepAttributeGroupTypes.Dispense)))
                            {
                                // Volume changes are read only in the chained case here; other
                                // elements do not need one.
                                int? liquidvolumeChange = GetVolumeChange(step, element, heightElements.IndexOf(element), channels, heightType, section.Content, section.ContentOrientation);
                                // In the chained case an element without a volume change keeps its
                                // start height unclamped, yet its end height is still set to it
                                // below.
                                if (liquidvolumeChange != null)
                                {
                                    if (start)
                                    {
                                        if (element.StartHeight < elementBottomHeight || element.StartHeight > elementHeight)
                                        {
                                            element.StartHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                            element.StartHeight));
                                        }
                                        start = false;
                                        previousHeight = element.StartHeight;
                                        previousVolume = (int)liquidvolumeChange;

                                    }
                                    else
                                    {
                                        int volume = Well.CalculateFillingVolume(section.Content.Wells, previousHeight - height) + previousVolume;
                                        int height2 = Well.CalculateFillingHeight(section.Content.Wells, volume) + height;
                                        double heightOffset = (previousHeight - height2) * Instance.HeightModFactor;
                                        height2 = previousHeight - (int)heightOffset;
                                        element.StartHeight = Math.Max(elementBottomHeight,
                                                                   Math.Min(elementHeight,
                                                                           height2));
                                        previousHeight = element.StartHeight;
                                        previousVolume = (int)liquidvolumeChange;


                                    }
                                }
                            }
                            else
                            {
                                if (element.StartHeight < elementBottomHeight || element.StartHeight > elementHeight)
                                {
                                    element.StartHeight = Math.Max(elementBottomHeight,
                                                               Math.Min(elementHeight,
                                                                        element.StartHeight));
                                }
                            }

                            // Every element, including ones whose start was left alone above, ends
                            // at its start height.
                            element.EndHeight = element.StartHeight;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the per-well height list when only the configuration is known. It resolves the
        /// section like GetElementRange and takes the lowest height as the reference level plus the
        /// group's bottom distance, using the aspiration or dispense distance for mix groups. It
        /// then delegates to the four-argument overload. Unlike GetElementRange, the distance is
        /// not clamped to the tip range here.
        /// </summary>
        public static List<HeightElement> GetAndInitHeightValues(Step step, StepAttributeGroup heightsGroup, AssistConfig config)
        {
            StepAttributeGroup sectionGroup = null;
            switch (heightsGroup.Type)
            {
                case StepAttributeGroupTypes.Aspiration:
                case StepAttributeGroupTypes.SourceMix:
                    sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                    break;
                case StepAttributeGroupTypes.Dispense:
                case StepAttributeGroupTypes.TargetMix:
                    sectionGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
                    break;
            }
            Section section = config.Deck.GetConfigDeckSection(sectionGroup);
            if (heightsGroup != null && sectionGroup != null)
            {
                if (section?.Content != null && config.Deck != null)
                {
                    // Example: content height 15, well depth 10, section depth 5 and bottom
                    // distance 2 give a minimum of 12.
                    int elementHeight = (section.Content?.Measurements.HeightMM ?? 0)
                                           - (section.Content?.Wells.Depth ?? 0)
                                           + section.Depth;

                    int elementMinValue = 0;
                    if (heightsGroup.Type == StepAttributeGroupTypes.SourceMix)
                    {
                        elementMinValue = step.GetValueGroup(StepAttributeGroupTypes.Aspiration)?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;
                    }
                    else if (heightsGroup.Type == StepAttributeGroupTypes.TargetMix)
                    {
                        elementMinValue = step.GetValueGroup(StepAttributeGroupTypes.Dispense)?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;
                    }
                    else
                    {
                        elementMinValue = heightsGroup.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight);
                    }

                    elementHeight += elementMinValue;

                    return GetAndInitHeightValues(step,
                                                      heightsGroup,
                                                      sectionGroup,
                                                      elementHeight);
                }
            }

            // An empty list results when the group type has no section group, the section has no
            // content or the deck is missing.
            return new List<HeightElement>();
        }

        /// <summary>
        /// Reconciles the stored height list with the section's selected wells and the step's
        /// dispense volumes. The stored list is kept when it is non-empty, has one entry per volume
        /// and covers every selected well. Otherwise a list is rebuilt with one entry per volume,
        /// or per well for mix steps and when there are no volumes, reusing stored entries by well.
        /// elementMinValue is the start and end of new entries and the floor for reused ones.
        /// </summary>
        public static List<HeightElement> GetAndInitHeightValues(Step step, StepAttributeGroup heightsGroup, StepAttributeGroup sectionGroup, int elementMinValue)
        {
            // Refresh wells if it is not equal with the section...
            List<Pair<int, int>> wells = (sectionGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement()).Wells;
            // Missing heights or volumes are treated as empty lists.
            List<HeightElement> heights = heightsGroup?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
            List<VolumeElement> volumes = step?.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume)
                                          ?? new List<VolumeElement>();
            // Any one of these mismatches triggers a rebuild.
            if (heights.IsNullOrEmpty()
                || heights.Count != volumes.Count
                || wells.Any(w => !heights.Any(h => h.Well?.Equals(w) ?? false)))
            {
                int countOfValues = volumes.Count;

                // for mix there are no volumes
                if (step.Type == StepTypes.Mix)
                {
                    countOfValues = wells.Count;
                }
                else if (volumes.Count == 0 && wells.Count > 0)
                {
                    // Without volumes, one height per selected well is still created so the
                    // heights follow the selection.
                    countOfValues = wells.Count;
                }

                // if the volume count is incorrect at some point, we were not able to save the configuration
                // Therefore the other values will be deleted.
                List<HeightElement> newValues = new List<HeightElement>();
                for (int i = 0; i < countOfValues; i++)
                {
                    bool adjustValue = false;
                    Pair<int, int> wellGroup;
                    // When there are more values than selected wells, the extra entries reuse the
                    // first selected well.
                    if(wells.Count <= i)
                    {
                        // For repeat dispense on the source, multi-aspirate on the target and
                        // dilute on the source, these extra entries always get a fresh element. It
                        // starts at the well's stored start height, if any, and its end height is
                        // reset to the minimum.
                        if ((step.Type == StepTypes.RepeatDispense && sectionGroup.Type == StepAttributeGroupTypes.Source)
                           || (step.Type == StepTypes.MultiAspirate && sectionGroup.Type == StepAttributeGroupTypes.Target)
                           || (step.Type == StepTypes.Dilute && sectionGroup.Type == StepAttributeGroupTypes.Source))
                        {
                            adjustValue = true;
                        }

                        wellGroup = wells.FirstOrDefault();
                    }
                    else
                    {
                        wellGroup = wells[i];
                    }
                    
                    // Nothing is added when no wells are selected, because wellGroup is then null.
                    if (wellGroup != null)
                    {
                        // Matching uses the well's Equals, so a stored entry is found even when it
                        // sat at another position.
                        HeightElement element = heights.FirstOrDefault(h => h.Well != null && h.Well.Equals(wellGroup));
                        if (element == null || adjustValue)
                        {
                            // A new element takes the stored start height of the same well when
                            // one exists, otherwise the minimum; its end height starts at the
                            // minimum and is set later by CalculateHeights.
                            element = new HeightElement(wellGroup, element?.StartHeight ?? elementMinValue);
                            element.EndHeight = elementMinValue;
                        }
                        else if (element.StartHeight < elementMinValue)
                        {
                            // A reused element below the minimum is lifted to it, start and end
                            // together.
                            element.StartHeight = elementMinValue;
                            element.EndHeight = elementMinValue;
                        }
                        newValues.Add(element);
                    }
                }

                // If nothing could be built, the stored list is returned unchanged rather than an
                // empty one.
                if (!newValues.IsNullOrEmpty())
                {
                    heights = newValues;
                }
            }

            return heights;
        }

        /// <summary>
        /// Computes the allowed range for one height group. The bottom is the reference level plus
        /// the group's bottom distance after clamping into GetBottomDistanceRange. The top is
        /// content height plus section depth plus MAX_FROM_TOP. Example: content height 15, well
        /// depth 10, section depth 5, bottom distance 2 and tip length 30 give bottom 12 and top
        /// 520.
        /// </summary>
        private static (int elementBottomHeight, int elementHeight) GetElementRange(Step step, StepAttributeGroup heightGroup, Section section, IDeckContent sectionContent, AssistConfig config)
        {
            int minValue = (sectionContent?.Measurements.HeightMM ?? 0) - (sectionContent?.Wells.Depth ?? 0) + section.Depth;
            
            int elementMinValue = 0;
            // Mix groups use the bottom distance of the matching aspiration or dispense group, and
            // waste heights use none.
            if (heightGroup.Type == StepAttributeGroupTypes.SourceMix)
            {
                elementMinValue = step.GetValueGroup(StepAttributeGroupTypes.Aspiration)?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;
            }
            else if (heightGroup.Type == StepAttributeGroupTypes.TargetMix)
            {
                elementMinValue = step.GetValueGroup(StepAttributeGroupTypes.Dispense)?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;
            }
            else if (heightGroup.Type == StepAttributeGroupTypes.Waste)
			{
                elementMinValue = 0;
			}
            else {
                elementMinValue = heightGroup.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight);
            }

            (int minDistanceFromTopFloor, int maxValue) heightRange = GetBottomDistanceRange(config, sectionContent);
            int minDistanceFromTopFloor = heightRange.minDistanceFromTopFloor;

            // Clamps the bottom distance; with well depth 40 and tip length 30, a distance of 5
            // becomes 10 and 600 becomes 540.
            if (minDistanceFromTopFloor > elementMinValue)
            {
                elementMinValue = minDistanceFromTopFloor;
            }
            else if (heightRange.maxValue < elementMinValue)
            {
                elementMinValue = heightRange.maxValue;
            }

            // The bottom limit is absolute: the reference level plus the clamped distance.
            minValue = minValue + elementMinValue;

            // The top limit is MAX_FROM_TOP above the content's top and does not depend on the
            // bottom distance.
            int maxValue = (sectionContent?.Measurements.HeightMM ?? 0) + section.Depth + MAX_FROM_TOP;

            return (minValue, maxValue);
        }
        
        /// <summary>
        /// Returns the signed liquid volume change for one height element: positive for dispenses,
        /// negative for aspirations and mixes, or null when no volume applies. For aspiration and
        /// dispense it takes the step's dispense volume at the element's index. It falls back to
        /// the entry for the element's well when the index is past the end of the list, and any
        /// other group type yields null.
        /// </summary>
        private static int? GetVolumeChange(Step step, HeightElement heightElement, int heightIndex, int channelCount, StepAttributeGroupTypes heightType, IDeckContent sectionContent, Orientation contentOrientation)
        {
           int? volumeChange = null;
            if (heightType == StepAttributeGroupTypes.Aspiration || heightType == StepAttributeGroupTypes.Dispense) {

						List < VolumeElement > volumes = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume)
																																							?? new List<VolumeElement>();

						VolumeElement volume = volumes.FirstOrDefault(v => v.Well != null && v.Well.Equals(heightElement.Well));
				// Whenever the index lies within the list, the entry at that index replaces the
				// one matched by well.
				if (volumes.Count > heightIndex)
				{
					if (heightType == StepAttributeGroupTypes.Aspiration || heightIndex <= volumes.Count) {
						
							volume = volumes[heightIndex];
					}
				}
				
				if (volume != null) {
					volumeChange = volume.Volume;
					// Aspiration removes liquid, so its change is negated.
					if (heightType == StepAttributeGroupTypes.Aspiration) {
						volumeChange *= -1;
					}

					// For a reservoir in landscape orientation, or in portrait with a single
					// column, the change is multiplied by the channel count so it covers every
					// channel's volume; 100 per channel aspirated on 8 channels gives -800.
					if (sectionContent is Reservoir) {
						if (contentOrientation == Orientation.Landscape || (contentOrientation == Orientation.Portrait && sectionContent.Wells.CollumnCount == 1)) {
							volumeChange *= channelCount;
						}
					}
				}
			}
			else if (heightType == StepAttributeGroupTypes.SourceMix || heightType == StepAttributeGroupTypes.TargetMix) {

						// GetValue returns an int here, so mixVolume is null only when the mix
						// group itself is missing.
						int? mixVolume = step.GetValueGroup(heightType)?.GetValue<int>(StepAttributeValueTypes.MixVolume);
				if (mixVolume != null) {
					// Mix volumes are negated, so the end height is computed as if the mix volume
					// were drawn out of the well, with the same reservoir scaling as above.
					volumeChange = mixVolume * -1;
					if (sectionContent is Reservoir) {
						if (contentOrientation == Orientation.Landscape || (contentOrientation == Orientation.Portrait && sectionContent.Wells.CollumnCount == 1)) {
							volumeChange *= channelCount;
						}
					}
				}
			}

			return volumeChange;
		}

		/// <summary>
		/// Holds the factor that scales every volume-derived height change in CalculateHeights; the
		/// default 1 applies the full computed change, and values between 0 and 1 shorten it.
		/// </summary>
		public class ModFactorDummy
		{
			public double HeightModFactor { get; set; } = 1;
		}
	}
}
