/*
 * Demands at least one section. An empty Sections list has Count 0, which is below 1, so the deck
 * fails with Validation_Deck_TooFewSections.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinSectionCountRule : Rule<Deck>
    {
        private const int VALUE = 1;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.Sections.Count >= VALUE, "Validation_Deck_TooFewSections");
        }
    }
}
