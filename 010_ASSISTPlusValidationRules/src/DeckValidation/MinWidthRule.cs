/*
 * Requires the deck's Width to be at least 10000, else Validation_Deck_TooSlim. With MaxWidthRule,
 * Width must lie in 10000–17300 inclusive.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinWidthRule : Rule<Deck>
    {
        private const int VALUE = 10000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Width >= VALUE, "Validation_Deck_TooSlim");
        }
    }
}
