/*
 * Snapshots a step's first dispense volume, the first start height of its aspiration, dispense and
 * both mix groups, its well-bottom distances and its mix volumes, then uses such a snapshot to
 * rebuild a step's per-well lists for a set of well coordinates. Only the constructor sets the
 * properties, so a container is fixed once built. InsertValues takes a container that may be null
 * and edits the step's groups in place: listed wells keep their element, new wells get a fallback
 * value, and unlisted wells are dropped. A null or empty coordinate list clears the affected lists
 * instead.
 */
namespace ASSIST_Plus.Library.Helper
{
    #region Using Directives

    using ASSIST_Plus.Library.Labware.Pipette;
    using ASSIST_Plus.Library.Steps;
    using ASSIST_Plus.Library.Steps.Enums;
    using ASSIST_Plus.Library.PipettingHeights;
    using ASSIST_Plus.Utility;
    using ASSIST_Plus.Utility.BuisnessObjects;
    using ASSIST_Plus.Utility.BuisnessObjects.Complex;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ASSIST_Plus.Library.Steps.Enums.Attributes;
    using ASSIST_Plus.Attribute;
    using ASSIST_Plus.Library.Enums;
    using ASSIST_Plus.Utility.Attribute;

    #endregion

    /// <summary>
    ///     Container for copy and paste step attributes
    /// </summary>
    public class CopyContentContainer
    {
        /// <summary>
        /// Null means the step had no such value; InsertValues then falls back per property: the
        /// pipette default for the volume, 0 for start heights, the attribute default for bottom
        /// distances and the step's current value for mix volumes.
        /// </summary>
        public int? DispenseVolume { get; private set; }
        public int? SourceStartHeight { get; private set; }
        public int? SourceBottomDistance { get; private set; }
        public int? TargetStartHeight { get; private set; }
        public int? TargetBottomDistance { get; private set; }

        public int? SourceMixVolume { get; private set; }
        public int? SourceMixStartHeight { get; private set; }

        public int? TargetMixVolume { get; private set; }
        public int? TargetMixStartHeight { get; private set; }

        /// <summary>
        /// A null step, or a step lacking any of the five groups, leaves the matching properties
        /// null rather than throwing.
        /// </summary>
        public CopyContentContainer(Step step)
        {
            if (step != null)
            {
                var pipetting = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                if (pipetting != null)
                {
                    // Only the first element's volume is kept, so every well later added by
                    // InsertValues receives this single value, not the volumes of the other wells.
                    var dispenseVolume = pipetting.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume);
                    if (!dispenseVolume.IsNullOrEmpty())
                        DispenseVolume = dispenseVolume.FirstOrDefault().Volume;
                }


                var aspiration = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
                if (aspiration != null)
                {
                    var heights = aspiration.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
                    if (!heights.IsNullOrEmpty())
                        SourceStartHeight = heights.FirstOrDefault().StartHeight;
                    // Bottom distances and mix volumes are read with GetValue<int>, so they are
                    // set whenever their group exists, even if its heights list is empty; start
                    // heights are set only when that list has an element.
                    SourceBottomDistance = aspiration.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight);
                }

                var dispense = step.GetValueGroup(StepAttributeGroupTypes.Dispense);
                if (dispense != null)
                {
                    var heights = dispense.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
                    if (!heights.IsNullOrEmpty())
                        TargetStartHeight = heights.FirstOrDefault().StartHeight;
                    TargetBottomDistance = dispense.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight);
                }

                // Mix groups are read whether or not mixing is active; MixActive is only checked
                // when writing in InsertValues.
                var sourceMix = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
                if (sourceMix != null)
                {
                    var heights = sourceMix.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
                    if (!heights.IsNullOrEmpty())
                        SourceMixStartHeight = heights.FirstOrDefault().StartHeight;
                    SourceMixVolume = sourceMix.GetValue<int>(StepAttributeValueTypes.MixVolume);
                }

                var targetMix = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
                if (targetMix != null)
                {
                    var heights = targetMix.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
                    if (!heights.IsNullOrEmpty())
                        TargetMixStartHeight = heights.FirstOrDefault().StartHeight;
                    TargetMixVolume = targetMix.GetValue<int>(StepAttributeValueTypes.MixVolume);
                }
            }
        }

        /// <summary>
        /// Rebuilds the per-well lists of one side (source or target) of step for coordList,
        /// seeding new wells from container. Existing elements are matched by well and kept as the
        /// same objects, so values set per well survive, and the output order follows coordList. A
        /// null step does nothing; container and pipette may be null.
        /// </summary>
        public static void InsertValues(CopyContentContainer container, List<Pair<int, int>> coordList, WellSelection wellSelection, Step step, Pipette pipette)
        {
            if (step != null)
            {
                if (!coordList.IsNullOrEmpty())
                {
                    // Volumes are per-well on the target side for these three step types and on
                    // the source side for MultiAspirate; the clearing branch below tests the same
                    // four cases, so both conditions must be changed together.
                    if ((step.Type == StepTypes.RepeatDispense       && wellSelection == WellSelection.Target)  ||
                        (step.Type == StepTypes.Dilute              && wellSelection == WellSelection.Target)  ||
                        (step.Type == StepTypes.Transfer            && wellSelection == WellSelection.Target)  ||
                        (step.Type == StepTypes.MultiAspirate       && wellSelection == WellSelection.Source))
                    {
                        // Fallback order for a new well's volume is the container volume, then the
                        // pipette's default, then 0; e.g. with no container and a pipette default
                        // of 100, new wells get 100.
                        var volumeValue = (container?.DispenseVolume  ?? ((pipette != null) ? pipette.PipetteDefaults.Default : 0));
                        var pipetting = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                        if (pipetting != null)
                        {
                            var volumeValuesList = pipetting.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();
                            // When this flag is true, the step's own first listed volume wins over
                            // the container value if the list has one; e.g. existing [(1,1):50]
                            // with container volume 30 gives 50 to each new well.
                            if (pipetting.GetValue<bool>(StepAttributeValueTypes.VolumeConfigType))
                            {
                                volumeValue = volumeValuesList?.FirstOrDefault()?.Volume ?? volumeValue;
                            }

                            List<VolumeElement> nVolumeValuesList = new List<VolumeElement>();
                            foreach (Pair<int, int> coord in coordList)
                            {
                                // Matching uses Well.Equals; a coordinate listed twice gets the
                                // same existing element twice, or, if unmatched, two separate new
                                // elements.
                                VolumeElement value = volumeValuesList.FirstOrDefault(v => v.Well != null && v.Well.Equals(coord));

                                if (value == null)
                                {
                                    value = new VolumeElement(coord, volumeValue);
                                }

                                nVolumeValuesList.Add(value);
                            }

                            // The list is replaced, not merged: existing [(1,1):50,(1,2):70],
                            // coordList [(1,2),(2,2)] and fallback 30 give [(1,2):70,(2,2):30],
                            // and (1,1) is dropped.
                            volumeValuesList = nVolumeValuesList;

                            pipetting.SetValue(StepAttributeValueTypes.DispenseVolume, volumeValuesList);
                        }
                    }

                    if (wellSelection == WellSelection.Source)
                    {
                        var aspiration = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
                        // Mix steps skip the aspiration heights but their source mix group is
                        // still handled below.
                        if (aspiration != null && step.Type != StepTypes.Mix)
                        {
                            var heights = aspiration.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            var height = container?.SourceStartHeight ?? 0;
                            // Same precedence as the volume: with the flag true the first existing
                            // height replaces the container's start height; otherwise the
                            // container value or 0 is used.
                            if (aspiration.GetValue<bool>(StepAttributeValueTypes.HeightConfigType))
                            {
                                height = heights?.FirstOrDefault()?.StartHeight ?? height;
                            }

                            List<HeightElement> heightValues = new List<HeightElement>();
                            foreach (Pair<int, int> coord in coordList)
                            {
                                HeightElement value = heights.FirstOrDefault(v => v.Well != null && v.Well.Equals(coord));

                                if (value == null)
                                {
                                    value = new HeightElement(coord, height);
                                }

                                heightValues.Add(value);
                            }

                            aspiration.SetValue(StepAttributeValueTypes.Heights, heightValues);
                            // The bottom distance is written on every call, not just for new
                            // wells: the container's value if present, else the DefaultValue of
                            // the NumericValueAttribute on WellBottomMinHeight, else 0, so without
                            // a container the step's current value is replaced by that default.
                            var bottomHeight = 0;
                            if (container != null && container.SourceBottomDistance != null)
                            {
                                bottomHeight = container.SourceBottomDistance.Value;
                            }
                            else
                            {
                                bottomHeight = StepAttributeValueTypes.WellBottomMinHeight.GetAttribute<NumericValueAttribute>(AttributeImplementationKind.Field)?.DefaultValue ?? 0;
                            }
                            aspiration.SetValue(StepAttributeValueTypes.WellBottomMinHeight, bottomHeight);
                        }

                        var sourceMix = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
                        // Mix heights are only rebuilt while mixing is active; an inactive mix
                        // group keeps its list and volume unchanged.
                        if (sourceMix != null && sourceMix.GetValue<bool>(StepAttributeValueTypes.MixActive))
                        {
                            var heights = sourceMix.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            // There is no config flag here, so new wells always take the
                            // container's mix start height or 0.
                            var height = container?.SourceMixStartHeight ?? 0;

                            List<HeightElement> heightValues = new List<HeightElement>();
                            foreach (Pair<int, int> coord in coordList)
                            {
                                HeightElement value = heights.FirstOrDefault(v => v.Well != null && v.Well.Equals(coord));

                                if (value == null)
                                {
                                    value = new HeightElement(coord, height);
                                }

                                heightValues.Add(value);
                            }

                            sourceMix.SetValue(StepAttributeValueTypes.Heights, heightValues);

                            // The step's current mix volume is kept unless the container carries
                            // one; in that case the same value is written back.
                            var mixVolume = sourceMix.GetValue<int>(StepAttributeValueTypes.MixVolume);
                            if (container != null && container.SourceMixVolume != null)
                            {
                                mixVolume = container.SourceMixVolume.Value;
                            }
                            sourceMix.SetValue(StepAttributeValueTypes.MixVolume, mixVolume);
                        }
                    }

                    // Mirrors the source branch with the dispense and target mix groups; unlike
                    // aspiration, dispense heights have no Mix-step exclusion.
                    if (wellSelection == WellSelection.Target)
                    {
                        var dispense = step.GetValueGroup(StepAttributeGroupTypes.Dispense);
                        if (dispense != null)
                        {
                            var heights = dispense.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            var height = container?.TargetStartHeight ?? 0;
                            if (dispense.GetValue<bool>(StepAttributeValueTypes.HeightConfigType))
                            {
                                height = heights?.FirstOrDefault()?.StartHeight ?? height;
                            }

                            List<HeightElement> heightValues = new List<HeightElement>();
                            foreach (Pair<int, int> coord in coordList)
                            {
                                HeightElement value = heights.FirstOrDefault(v => v.Well != null && v.Well.Equals(coord));

                                if (value == null)
                                {
                                    value = new HeightElement(coord, height);
                                }

                                heightValues.Add(value);
                            }
                            dispense.SetValue(StepAttributeValueTypes.Heights, heightValues);

                            // As on the source side, the target bottom distance is set to the
                            // container value or the attribute default on every call.
                            var bottomHeight = 0;
                            if (container != null && container.TargetBottomDistance != null)
                            {
                                bottomHeight = container.TargetBottomDistance.Value;
                            }
                            else
                            {
                                bottomHeight = StepAttributeValueTypes.WellBottomMinHeight.GetAttribute<NumericValueAttribute>(AttributeImplementationKind.Field)?.DefaultValue ?? 0;
                            }
                            dispense.SetValue(StepAttributeValueTypes.WellBottomMinHeight, bottomHeight);
                        }

                        var targetMix = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
                        if (targetMix != null && targetMix.GetValue<bool>(StepAttributeValueTypes.MixActive))
                        {
                            var heights = targetMix.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            var height = container?.TargetMixStartHeight ?? 0;

                            List<HeightElement> heightValues = new List<HeightElement>();
                            foreach (Pair<int, int> coord in coordList)
                            {
                                HeightElement value = heights.FirstOrDefault(v => v.Well != null && v.Well.Equals(coord));

                                if (value == null)
                                {
                                    value = new HeightElement(coord, height);
                                }

                                heightValues.Add(value);
                            }

                            targetMix.SetValue(StepAttributeValueTypes.Heights, heightValues);

                            // Kept from the step unless the container holds a target mix volume.
                            var mixVolume = targetMix.GetValue<int>(StepAttributeValueTypes.MixVolume);
                            if (container != null && container.TargetMixVolume != null)
                            {
                                mixVolume = container.TargetMixVolume.Value;
                            }
                            targetMix.SetValue(StepAttributeValueTypes.MixVolume, mixVolume);
                        }
                    }
                }
                else
                {
                    // With no wells given, the same groups are emptied instead of rebuilt; bottom
                    // distances and mix volumes stay as they are, and container and pipette are
                    // not used.
                    if ((step.Type == StepTypes.RepeatDispense && wellSelection == WellSelection.Target) ||
                        (step.Type == StepTypes.Dilute && wellSelection == WellSelection.Target) ||
                        (step.Type == StepTypes.Transfer && wellSelection == WellSelection.Target) ||
                        (step.Type == StepTypes.MultiAspirate && wellSelection == WellSelection.Source))
                    {
                        var pipetting = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                        if (pipetting != null)
                        {
                            pipetting.SetValue(StepAttributeValueTypes.DispenseVolume, new List<VolumeElement>());
                        }
                    }

                    // Aspiration heights are cleared only for non-Mix steps and source mix heights
                    // only while mixing is active, matching the rebuild conditions above.
                    if (wellSelection == WellSelection.Source)
                    {
                        var aspiration = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
                        if (aspiration != null && step.Type != StepTypes.Mix)
                        {
                            aspiration.SetValue(StepAttributeValueTypes.Heights, new List<HeightElement>());
                        }

                        var sourceMix = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
                        if (sourceMix != null && sourceMix.GetValue<bool>(StepAttributeValueTypes.MixActive))
                        {
                            sourceMix.SetValue(StepAttributeValueTypes.Heights, new List<HeightElement>());
                        }
                    }

                    // Dispense heights are cleared whenever the group exists, target mix heights
                    // only while mixing is active.
                    if (wellSelection == WellSelection.Target)
                    {
                        var dispense = step.GetValueGroup(StepAttributeGroupTypes.Dispense);
                        if (dispense != null)
                        {
                            dispense.SetValue(StepAttributeValueTypes.Heights, new List<HeightElement>());
                        }

                        var targetMix = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
                        if (targetMix != null && targetMix.GetValue<bool>(StepAttributeValueTypes.MixActive))
                        {
                            targetMix.SetValue(StepAttributeValueTypes.Heights, new List<HeightElement>());
                        }
                    }
                }
            }
        }
    }
}
