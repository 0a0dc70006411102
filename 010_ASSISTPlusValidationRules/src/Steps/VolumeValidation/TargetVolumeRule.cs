/*
 * Checks the target selection for overfilling, using the same lookup path as the source check:
 * section from the selection element, well matrix from FillingStateInformation, a WellGroup per
 * selected identifier, and this step's filling state per well. Each state's EndVolume is compared
 * with the labware's capacity. For transfer steps, the dispense volume listed for the group's
 * identifier well is added on top. The first well over capacity fails the rule, and missing data
 * anywhere leads to a pass.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.Steps.VolumeValidation
{
    public class TargetVolumeRule : Rule<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        public TargetVolumeRule(AssistConfig config)
        {
            this._config = config;
        }

        public override IRuleResult Invoke()
        {
            var selectionGroup = this.Model.GetValueGroup(StepAttributeGroupTypes.Target);

            if (selectionGroup != null && this._config.Deck != null && this._config.Pipette != null)
            {
                var selectionElement = selectionGroup.GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Utility.BuisnessObjects.Complex.SelectionElement();
                var section = this._config.Deck.GetConfigDeckSection(selectionElement);

                Well[,] matrix;

                // Unlike the source check, a section with no content is turned away here before
                // Content.Wells is read.
                if (section != null && section.Content != null && !this._config.FillingStateInformation.IsNullOrEmpty() && this._config.FillingStateInformation.TryGetValue(section, out matrix))
                {
                    foreach (var identifierCoords in selectionElement.Wells)
                    {
                        var spacingInformation = new SpacingInformation(selectionElement.Spacing, section.Content.Wells,
                            section.ContentOrientation);

                        var wellGroup = new WellGroup(identifierCoords, section.Content.Wells, this._config.Pipette.Channels, spacingInformation);

                        if (wellGroup.IdentifierWell != null && !wellGroup.Wells.IsNullOrEmpty())
                        {
                            foreach (var w in wellGroup.Wells)
                            {
                                var coords = w.CoordinatesCalc;

                                // A null CoordinatesCalc, or one beyond the matrix bounds, skips
                                // the well.
                                if (coords != null && matrix.GetLength(0) > coords.Item1 && matrix.GetLength(1) > coords.Item2)
                                {
                                    var well = matrix[coords.Item1, coords.Item2];

                                    if (well != null && !well.FillingStateList.IsNullOrEmpty())
                                    {
                                        // Each step reads only the state stored under its own ID.
                                        var es = well.FillingStateList[this.Model.ID];

                                        if (es != null)
                                        {
                                            // Capacity is the nominal well volume; if that is
                                            // missing, zero or negative, it is computed from the
                                            // wells' depth. For example, nominal 200 gives 200
                                            // directly, while nominal 0 falls back to the
                                            // full-depth volume.
                                            var maxWellVolume = section.Content?.Wells?.NominalWellVolume ?? 0;

                                            if (maxWellVolume <= 0)
                                            {
                                                // If Wells is null, capacity stays 0, so any
                                                // positive EndVolume fails at the next check.
                                                if (section.Content != null && section.Content.Wells != null)
                                                    maxWellVolume = Library.Labware.BaseObjects.Well.CalculateFillingVolume(section.Content.Wells, section.Content.Wells.Depth);
                                            }

                                            if (es.EndVolume > maxWellVolume)
                                            {
                                                return new RuleResult(false, "Validation_Volume_TargetTooMuch");
                                            }

                                            if (this.Model.Type == StepTypes.Transfer)
                                            {
                                                var plungerParameter = this.Model.GetValueGroup(StepAttributeGroupTypes.Pipetting);

                                                if (plungerParameter != null)
                                                {
                                                    // The dispense entry is matched to the identifier
                                                    // well's coordinates, not to w, so every well in the
                                                    // group is tested with the same entry; no match adds
                                                    // 0.
                                                    var volumeElement = (plungerParameter.GetValue<List<Utility.BuisnessObjects.Complex.VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<Utility.BuisnessObjects.Complex.VolumeElement>())
                                                       .FirstOrDefault(v => v.Well?.Item1 == wellGroup.IdentifierWell.CoordinatesCalc.Item1 && v.Well?.Item2 == wellGroup.IdentifierWell.CoordinatesCalc.Item2);

                                                    // Example: EndVolume 150, a matched dispense volume
                                                    // of 60 and capacity 200 give 210 > 200, a failure;
                                                    // a total of exactly 200 passes.
                                                    if (maxWellVolume < es.EndVolume + (volumeElement?.Volume ?? 0))
                                                    {
                                                        return new RuleResult(false, "Validation_Volume_TargetTooMuch");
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
            // Reached when no well exceeded capacity or required data was absent.
            return new RuleResult(true, "");
        }
    }
}
