/*
 * Checks the source selection against precomputed filling states. The deck section is found from
 * the selection element, and its well matrix is looked up in the config's FillingStateInformation.
 * For each selected identifier a WellGroup spans the pipette channels, and each of its wells is
 * mapped by CoordinatesCalc into that matrix. The state stored under this step's ID is compared
 * with zero and, for repeat dispense steps, with the volume the step still needs. The first
 * failing well ends the check; wells outside the matrix or without a state for this step are
 * skipped.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.Steps.VolumeValidation
{
    /// <summary>
    /// Fails when a well in the source selection would end below zero, or, for repeat dispense steps,
    /// below the volume still needed. Passes whenever the needed data is missing.
    /// </summary>
    public class SourceVolumeRule : Rule<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        public SourceVolumeRule(AssistConfig config)
        {
            this._config = config;
        }

        public override IRuleResult Invoke()
        {
            var selectionGroup = this.Model.GetValueGroup(StepAttributeGroupTypes.Source);

            if (selectionGroup != null && this._config.Deck != null && this._config.Pipette != null)
            {
                var selectionElement = selectionGroup.GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Utility.BuisnessObjects.Complex.SelectionElement();
                var section = this._config.Deck.GetConfigDeckSection(selectionElement);

                Well[,] matrix;

                // TryGetValue is keyed by the section object itself; a section without a stored
                // matrix skips all checks and passes.
                if (section != null && !this._config.FillingStateInformation.IsNullOrEmpty() && this._config.FillingStateInformation.TryGetValue(section, out matrix))
                {
                    foreach (var identifierCoords in selectionElement.Wells)
                    {
                        var spacingInformation = new SpacingInformation(selectionElement.Spacing, section.Content.Wells, section.ContentOrientation);

                        var source = new WellGroup(identifierCoords, section.Content.Wells, this._config.Pipette.Channels, spacingInformation);

                        // Identifiers that resolve to no well, or to an empty group, are skipped
                        // rather than failed.
                        if (source.IdentifierWell != null && !source.Wells.IsNullOrEmpty())
                        {
                            foreach (var w in source.Wells)
                            {
                                var coords = w.CoordinatesCalc;

                                // Coordinates at or beyond either matrix dimension are skipped
                                // rather than failed.
                                if (matrix.GetLength(0) > coords.Item1 && matrix.GetLength(1) > coords.Item2)
                                {
                                    var well = matrix[coords.Item1, coords.Item2];

                                    if (well != null && !well.FillingStateList.IsNullOrEmpty())
                                    {
                                        // FillingStateList is indexed by the step ID, so each step
                                        // reads only its own recorded state.
                                        var es = well.FillingStateList[this.Model.ID];

                                        if (es != null)
                                        {
                                            if (es.EndVolume < 0)
                                            {
                                                return new RuleResult(false, "Validation_Volume_SourceTooLess");
                                            }

                                            if (this.Model.Type == StepTypes.RepeatDispense)
                                            {
                                                var volumeParameter = this.Model.GetValueGroup(StepAttributeGroupTypes.Pipetting);

                                                if (volumeParameter != null)
                                                {
                                                    var firstDispenseVolume = volumeParameter.GetValue<int>(StepAttributeValueTypes.FirstDispenseVolume);
                                                    // The last dispense volume is counted only when it
                                                    // goes back to the source. Otherwise it adds 0.
                                                    var lastDispenseVolume = volumeParameter.GetValue<string>(StepAttributeValueTypes.LastDispenseType) == "Source" ? volumeParameter.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume) : 0;

                                                    // Example: first dispense 50 and a last dispense of
                                                    // 10 going back to Source give 60; with any other
                                                    // last dispense type the need is 50.
                                                    var requiredVolume = firstDispenseVolume + lastDispenseVolume;

                                                    // A landscape reservoir, or a portrait one with a
                                                    // single column, is treated as one well serving
                                                    // every channel, so the need is scaled by the
                                                    // channel count: 60 with an 8-channel pipette
                                                    // becomes 480.
                                                    if (section.Content is Library.Labware.Reservoir.Reservoir reservoir && ((section.ContentOrientation == Library.Labware.Deck.Orientation.Landscape) || (section.ContentOrientation == Library.Labware.Deck.Orientation.Portrait && reservoir.Wells.CollumnCount == 1)))
                                                    {
                                                        requiredVolume = requiredVolume * this._config.Pipette.Channels;
                                                    }

                                                    // An EndVolume equal to the need passes; only a
                                                    // smaller value fails.
                                                    if (es.EndVolume < requiredVolume)
                                                    {
                                                        return new RuleResult(false, "Validation_Volume_SourceTooLess");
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
            }
            // Reached when every checked well passed or data was missing; the result is a pass
            // even though it carries a message key.
            return new RuleResult(true, "Validation_Volume_SourceTooLess");
        }
    }
}
