/*
 * Requires a Depth of at least 10000, or the deck fails with Validation_Deck_TooFlat. With
 * MaxDepthRule, a deck passes both only when Depth lies in 10000–20000 inclusive.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinDepthRule : Rule<Deck>
    {
        private const int VALUE = 10000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Depth >= VALUE, "Validation_Deck_TooFlat");
        }
    }
}
