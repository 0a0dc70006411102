/*
 * Checks that a step's source, target or waste group names a deck section of zero or higher and
 * selects at least one well. Steps without that group pass.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation
{
    public class DeckSectionRule : Rule<Step>
    {
        private StepAttributeGroupTypes _group;

        public DeckSectionRule(StepAttributeGroupTypes group)
        {
            _group = group;
        }

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            // A null step counts as having no group and passes.
            bool containsGroup = Model != null && Model.ValueGroups.Any(v => v.Type == _group);

            if (containsGroup)
            {
                // A missing selection falls back to a new SelectionElement, whose own values then
                // decide the outcome.
                var selectionElement = (Model.GetValueGroup(_group).GetValue<SelectionElement>(StepAttributeValueTypes.Selection)) ?? new SelectionElement();
                var deckSection = selectionElement.DeckSection;
                var wells = selectionElement.Wells;
                // Both conditions must hold; a valid section with an empty well list still fails.
                return new RuleResult(deckSection >= 0 && wells.Any(), $"Validation_Step_{_group}_DeckSection");
            }

            return new RuleResult(true);
        }
    }
}
