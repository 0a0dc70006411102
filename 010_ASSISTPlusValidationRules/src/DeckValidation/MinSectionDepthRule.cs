/*
 * Checks that SectionDepth is not negative: 0 passes, and -1 fails with
 * Validation_Deck_SectionsToFlat. This bound is inclusive, unlike MinSectionWidthRule's strict
 * check against the same 0.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinSectionDepthRule : Rule<Deck>
    {
        private const int VALUE = 0;

        public override IRuleResult Invoke()
        {
            return new RuleResult(this.Model.SectionDepth >= VALUE, "Validation_Deck_SectionsToFlat");
        }
    }
}
