/*
 * Caps the deck's InnerWidth at 500 inclusive, so 500 passes and 501 fails. The failure key
 * Validation_Deck_TooWide is the same one MaxWidthRule returns for overall Width.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxFrameWidthRule : Rule<Deck>
    {
        private const int VALUE = 500;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.InnerWidth <= VALUE, "Validation_Deck_TooWide");
        }
    }
}
