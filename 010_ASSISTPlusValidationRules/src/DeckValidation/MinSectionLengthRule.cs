/*
 * Checks a deck's first section: the rule passes when the Sections list is null or empty, and
 * otherwise only when that section's Length is above zero.
 */
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{

    public sealed class MinSectionLengthRule : Rule<Library.Labware.Deck.Deck>
    {
        private const int VALUE = 0;

        public override IRuleResult Invoke()
        {
            if (Model.Sections == null || Model.Sections.Count < 1)
            {
                return new RuleResult(true, "");
            }
            // Only index 0 is tested, so a later section with zero length still passes.
            return new RuleResult((Model.Sections[0].Length > VALUE), "Validation_Deck_SectionTooShort");
        }
    }
}
