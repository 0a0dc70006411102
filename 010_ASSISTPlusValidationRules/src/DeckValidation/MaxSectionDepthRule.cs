/*
 * Limits the deck's SectionDepth to 10000 inclusive and fails with Validation_Deck_SectionsToDeep.
 * MinSectionDepthRule bounds the same property below at 0, so valid values run from 0 to 10000.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxSectionDepthRule : Rule<Deck>
    {
        private const int VALUE = 10000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.SectionDepth <= VALUE, "Validation_Deck_SectionsToDeep");
        }
    }
}
