/*
 * Checks that none of the wells a source, target or waste selection reaches are in areas the
 * pipette cannot use. Each selected well is expanded into a pipette-channel well group using the
 * selection's spacing. The blocked areas are then worked out for the matching well selection, per
 * deck section. The rule fails as soon as a group contains a blocked well of its own section.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.MovementCalculation;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using DotNetRuleEngine.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation
{
    public class BlockedWellsRule : Rule<Step>
    {
        private AssistConfig _config;
        private StepAttributeGroupTypes _group;

        public BlockedWellsRule(AssistConfig config, StepAttributeGroupTypes group)
        {
            _group = group;
            _config = config;
        }

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            var paramGroup = Model.GetValueGroup(_group);
            if (paramGroup != null && _config.Deck != null && _config.Pipette != null)
            {
                // The section is resolved from the whole group, while the wells come from its
                // selection element.
                var section = _config.Deck.GetConfigDeckSection(paramGroup);
                var selectionElement = paramGroup.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                List<Pair<int, int>> wells = selectionElement.Wells;

                if (section != null && wells.Any())
                {
                    foreach (var _w in wells)
                    {
                        var spacingInformation = new SpacingInformation(selectionElement.Spacing, section.Content.Wells, section.ContentOrientation);
                        var wellGroup = new WellGroup(_w, section.Content.Wells, _config.Pipette.Channels, spacingInformation);
                        if (wellGroup.IdentifierWell != null && !wellGroup.Wells.IsNullOrEmpty())
                        {
                            // Groups other than Target, Source or Waste keep the zero value of the
                            // enum.
                            WellSelection wellSelection = 0;
                            switch (_group)
                            {
                                case StepAttributeGroupTypes.Target: wellSelection = WellSelection.Target; break;
                                case StepAttributeGroupTypes.Source: wellSelection = WellSelection.Source; break;
                                case StepAttributeGroupTypes.Waste: wellSelection = WellSelection.Waste; break;
                            }

                            // Blocked areas are calculated again for every selected well.
                            var blockedWells = PipetteMovementAreaHelper.CalcBlockedAreas(_config, Model, wellSelection, spacingInformation.Spacing);
                            // Example: if the blocked set for this section holds well (0,3) and a
                            // 4-channel group covers (0,0)–(0,3), the rule fails.
                            if (blockedWells != null && blockedWells.ContainsKey(section) && blockedWells[section].Any() && wellGroup.Wells.Any(w => blockedWells[section].Contains(w)))
                            {
                                return new RuleResult(false, $"Validation_Step_{_group}_BlockedWells");
                            }
                        }
                    }
                }
            }
            return new RuleResult(true);
        }
    }
}
