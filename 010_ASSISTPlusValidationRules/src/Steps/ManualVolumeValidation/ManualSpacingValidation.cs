/*
 * Checks that manual volume wells, grouped by the pipette's channels and the configured spacing,
 * map cleanly onto their deck sections. Each spacing entry pairs a spacing with a section index,
 * and each manual volume coordinate on that section is expanded into a well group. Within one
 * spacing entry, a group fails if its size differs from the channel count or if it shares wells
 * with an earlier group. The first failure ends the check.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Result;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.Steps.ManualVolumeValidation
{
    public class ManualSpacingValidation : Rule<Step>
    {
        private AssistConfig _config;
        private StepAttributeGroupTypes _group;

        /// <summary>
        /// The group only names the error key; the values are always read from the ManualVolume
        /// group.
        /// </summary>
        public ManualSpacingValidation(AssistConfig config, StepAttributeGroupTypes group)
        {
            _config = config;
            _group = group;
        }

        public override IRuleResult Invoke()
        {
            var paramGroup = Model.GetValueGroup(StepAttributeGroupTypes.ManualVolume);
            if (paramGroup != null)
            {
                // Missing lists become empty lists, so a step without manual entries passes.
                var manualVolumes = paramGroup.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume) ?? new List<ManualVolumeElement>();
                var manualSpacings = paramGroup.GetValue<List<Pair<int, int>>>(StepAttributeValueTypes.ManualSpacing) ?? new List<Pair<int, int>>();

                foreach (var spacingElement in manualSpacings)
                {
                    // This list is reset for each spacing entry, so overlap is only detected
                    // between groups that use the same spacing entry.
                    List<WellGroup> mappedWellGroups = new List<WellGroup>();

                    // Item2 is used as the section index; an index outside the deck gives null and
                    // that spacing entry is skipped.
                    var sectionToCheck = _config.Deck.Sections.ElementAtOrDefault(spacingElement.Item2);
                    var consideredManualVolumes = manualVolumes.Where(e => e.Section == spacingElement.Item2);
                    if (sectionToCheck != null)
                    {
                        foreach (var manualVol in consideredManualVolumes)
                        {
                            foreach (var well_coords in manualVol.WellCoordinates)
                            {
                                var spacingInformation = new SpacingInformation(spacingElement.Item1, sectionToCheck.Content.Wells, sectionToCheck.ContentOrientation);
                                var wellGroup = new WellGroup(well_coords, sectionToCheck.Content.Wells, _config.Pipette.Channels, spacingInformation);
                                // Coordinates that resolve to no identifier well are skipped
                                // without failing.
                                if (wellGroup.IdentifierWell != null)
                                {
                                    // there cannot be less/more wells mapped than the channel count of the pipette or the spacing already used is overlapped
                                    if (wellGroup.Wells.IsNullOrEmpty() || wellGroup.Wells.Count != _config.Pipette.Channels || mappedWellGroups.Any(g => (wellGroup.Wells.Any(w => g.Wells.Contains(w)))))
                                    {
                                        // check if the content at the currently considered section is a reservoir
                                        if ((sectionToCheck.Content is Reservoir) &&
                                            // then we are only allowed to have a col or row orientation for this pipette depending on the orientation
                                            ((sectionToCheck.ContentOrientation == Orientation.Landscape && wellGroup.Wells.Count == 1) ||
                                             (sectionToCheck.ContentOrientation == Orientation.Portrait && sectionToCheck.Content.Wells.CollumnCount == 1 && (wellGroup.Wells.Count) == 1)))
                                        {
                                            //this is only a problem if there is more than one well identified
                                            continue;
                                        }
                                        // Example: with an 8-channel pipette, a group of 7 wells,
                                        // or a group sharing one well with an already mapped
                                        // group, returns this failure.
                                        return new RuleResult(false, $"Validation_Step_{_group}_InvalidSpacing");
                                    }
                                    // Only groups that passed are recorded, so groups accepted by
                                    // the reservoir exception above take no part in later overlap
                                    // checks.
                                    mappedWellGroups.Add(wellGroup);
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
