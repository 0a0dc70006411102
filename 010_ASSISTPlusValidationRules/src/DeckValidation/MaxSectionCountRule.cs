/*
 * Allows at most 20 entries in Model.Sections. A deck with 21 sections yields
 * Validation_Deck_TooManySections. With MinSectionCountRule, the accepted count is 1 to 20.
 */
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MaxSectionCountRule : Rule<Deck>
    {
        private const int VALUE = 20;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Sections.Count <= VALUE, "Validation_Deck_TooManySections");
        }
    }
}
