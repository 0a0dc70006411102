/*
 * Fails a deck whose Depth exceeds 20000 with the Validation_Deck_TooDeep key; the check is
 * inclusive, so exactly 20000 passes.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxDepthRule : Rule<Deck>
    {
        private const int VALUE = 20000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Depth <= VALUE, "Validation_Deck_TooDeep");
        }
    }
}
