/*
 * Requires InnerWidth of at least 100 and fails with Validation_Deck_FrameTooThin. With
 * MaxFrameWidthRule, the accepted InnerWidth is 100 to 500 inclusive, so 99 fails here.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinFrameWidthRule : Rule<Deck>
    {
        private const int VALUE = 100;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.InnerWidth >= VALUE, "Validation_Deck_FrameTooThin");
        }
    }
}
