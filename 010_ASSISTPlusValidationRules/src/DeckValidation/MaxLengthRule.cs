/*
 * Rejects a deck whose Length is over 38000 with Validation_Deck_TooLong, and 38000 itself is
 * allowed.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxLengthRule : Rule<Deck>
    {
        /// <summary>
        /// Public, so other classes can read this bound. With MinLengthRule's 35000, it limits
        /// Length to 35000–38000 inclusive.
        /// </summary>
        public const int VALUE = 38000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Length <= VALUE, "Validation_Deck_TooLong");
        }
    }
}
