/*
 * Checks that each identifier selected in one step group, chosen by the constructor, resolves to a
 * full set of channel wells without reusing wells. For each selected identifier it builds a
 * WellGroup from the deck section's well layout, the pipette channel count and the selection's
 * spacing. A group passes when it holds exactly one well per channel and shares no well with a
 * group accepted earlier. A one-well group on a reservoir in landscape, or in portrait with one
 * column, is also let through. Any other group fails the whole rule at once; a missing group,
 * deck, pipette, section or well list means a pass.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Steps;
using DeckOrientation = ASSIST_Plus.Library.Labware.Deck.Orientation;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation
{
    public class SpacingRule : Rule<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        private StepAttributeGroupTypes _group;

        public SpacingRule(AssistConfig config, StepAttributeGroupTypes group)
        {
            this._group = group;
            this._config = config;
        }

        public override IRuleResult Invoke()
        {
            var selectionGroup = this.Model.GetValueGroup(this._group);

            if (selectionGroup != null && this._config.Deck != null && this._config.Pipette != null)
            {
                var section = this._config.Deck.GetConfigDeckSection(selectionGroup);

                var selectionElement = selectionGroup.GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Utility.BuisnessObjects.Complex.SelectionElement();

                var wells = selectionElement.Wells;

                if (section != null && wells.Any())
                {
                    // Holds accepted groups for the overlap test: of two identifiers whose groups
                    // share a well, the first passes and the second fails.
                    var list = new List<WellGroup>();

                    foreach (var v in wells)
                    {
                        var spacingInformation = new SpacingInformation(selectionElement.Spacing, section.Content.Wells, section.ContentOrientation);

                        var wellGroup = new WellGroup(v, section.Content.Wells, this._config.Pipette.Channels, spacingInformation);

                        if (wellGroup.IdentifierWell != null)
                        {
                            if (!wellGroup.Wells.IsNullOrEmpty() && (wellGroup.Wells.Count == this._config.Pipette.Channels) && !list.Any(g => wellGroup.Wells.Any(w => g.Wells.Contains(w))))
                            {
                                list.Add(wellGroup);
                                continue;
                            }

                            // Reservoir groups let through here are not added to the list, so
                            // later groups are never tested against them.
                            if (section.Content is Reservoir && ((section.ContentOrientation == DeckOrientation.Landscape && wellGroup.Wells.Count == 1) || (section.ContentOrientation == DeckOrientation.Portrait && section.Content.Wells.CollumnCount == 1 && wellGroup.Wells.Count == 1)))
                            {
                                continue;
                            }

                            return new RuleResult(false, string.Format("Validation_Step_{0}_InvalidSpacing", this._group));
                        }
                    }
                }
            }
            return new RuleResult(true, "");
        }
    }
}
