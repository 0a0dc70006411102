/*
 * Fails any deck whose Width exceeds 17300, and 17300 passes. It shares the
 * Validation_Deck_TooWide key with MaxFrameWidthRule, so the key alone does not tell which limit
 * was exceeded.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxWidthRule : Rule<Deck>
    {
        public const int VALUE = 17300;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Width <= VALUE, "Validation_Deck_TooWide");
        }
    }
}
