/*
 * Requires the first section's Width to be strictly positive; only Sections[0] is examined.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class MinSectionWidthRule : Rule<Deck>
    {
        private const int VALUE = 0;

        public override IRuleResult Invoke()
        {
            // A null or empty Sections list passes with an empty message, which keeps Sections[0]
            // from being indexed.
            if ((this.Model.Sections?.Count ?? 0) < 1) return new RuleResult(true,$"");
            // The comparison is strict, so Width 0 fails with Validation_Deck_SectionTooNarrow and
            // Width 1 passes.
            return new RuleResult(this.Model.Sections[0].Width > VALUE, "Validation_Deck_SectionTooNarrow");
        }
    }
}
