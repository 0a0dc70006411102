/*
 * Checks that every well a mix touches holds at least the mix volume at that point of the
 * protocol. The selection group gives the deck section and wells, and each selected well is
 * expanded into a pipette-channel well group. Each well in a group is looked up in the filling
 * state grid stored for its section, and the filling state for this step's ID gives the volume. A
 * source mix compares against the start volume and a target mix against the end volume. The first
 * well with too little volume fails the rule.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Utility;
using DotNetRuleEngine.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.Steps.MixingValidation
{
    public class MixVolumeRule : Rule<Step>
    {
        private AssistConfig _config;
        private StepAttributeGroupTypes _mixGroupType;
        private StepAttributeGroupTypes _selectionGroupType;

        /// <summary>
        /// The selection group and the mix group are passed separately, so one rule class serves
        /// both source and target mixing.
        /// </summary>
        public MixVolumeRule(AssistConfig config, StepAttributeGroupTypes selectionGroup, StepAttributeGroupTypes mixGroup)
        {
            _config = config;
            _mixGroupType = mixGroup;
            _selectionGroupType = selectionGroup;
        }

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            var paramGroup = Model.GetValueGroup(_selectionGroupType);
            var mixGroup = Model.GetValueGroup(_mixGroupType);
            // If either group, the deck or the pipette is missing, the rule passes.
            if (paramGroup != null && mixGroup != null && _config.Deck != null && _config.Pipette != null)
            {
                var selectionElement = paramGroup.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                // The mix group stores no switch to ignore the volume check: the volume is checked
                // whenever the mix is active.
                var mixActive = mixGroup.GetValue<bool>(StepAttributeValueTypes.MixActive);
                if (mixActive)
                {
                    var section = _config.Deck.GetConfigDeckSection(selectionElement);
                    // Sections with no recorded filling states pass, because there is nothing to
                    // compare against.
                    if (section != null && !_config.FillingStateInformation.IsNullOrEmpty() && _config.FillingStateInformation.TryGetValue(section, out Well[,] fillingStates))
                    {
                        foreach (var w in selectionElement.Wells)
                        {
                            var spacingInformation = new SpacingInformation(selectionElement.Spacing, section.Content.Wells, section.ContentOrientation);
                            var wellGroup = new WellGroup(w, section.Content.Wells, _config.Pipette.Channels, spacingInformation);
                            if (wellGroup.IdentifierWell != null && !wellGroup.Wells.IsNullOrEmpty())
                            {
                                foreach (var well in wellGroup.Wells)
                                {
                                    var coords = well.CoordinatesCalc;
                                    // Coordinates outside the filling state grid are skipped, so a
                                    // group that extends past the grid is only checked where it
                                    // overlaps.
                                    if (fillingStates.GetLength(0) > coords.Item1 && fillingStates.GetLength(1) > coords.Item2)
                                    {
                                        var fillingWell = fillingStates[coords.Item1, coords.Item2];
                                        if (fillingWell != null && !fillingWell.FillingStateList.IsNullOrEmpty())
                                        {
                                            // Filling states are looked up by this step's ID, so
                                            // the volumes are the ones recorded for this step.
                                            var fillingState = fillingWell.FillingStateList[Model.ID];
                                            if (fillingState != null)
                                            {
                                                var mixVolume = mixGroup.GetValue<int>(StepAttributeValueTypes.MixVolume);
                                                var wellVolume = 0;
                                                // Any mix group type other than SourceMix or
                                                // TargetMix leaves the volume at 0, so every
                                                // positive mix volume fails then.
                                                switch (_mixGroupType)
                                                {
                                                    case StepAttributeGroupTypes.SourceMix: wellVolume = fillingState.StartVolume; break;
                                                    case StepAttributeGroupTypes.TargetMix:
                                                        wellVolume = fillingState.EndVolume;
                                                        break;
                                                }

                                                // Example: an end volume of 50 with a mix volume of
                                                // 80 fails; equal volumes pass because the
                                                // comparison is strict.
                                                if (wellVolume < mixVolume)
                                                {
                                                    return new RuleResult(false, "Validation_Mix_VolumeNotEnough");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new RuleResult(true);
        }
    }
}
