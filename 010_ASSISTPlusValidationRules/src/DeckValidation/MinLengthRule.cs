/*
 * Fails a deck whose Length is under 35000 with Validation_Deck_TooShort. With MaxLengthRule's
 * 38000, the allowed Length window is only 3000 wide.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinLengthRule : Rule<Deck>
    {
        private const int VALUE = 35000;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Length >= VALUE, "Validation_Deck_TooShort");
        }
    }
}
