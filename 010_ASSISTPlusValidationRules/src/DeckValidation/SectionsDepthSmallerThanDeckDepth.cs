using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class SectionsDepthSmallerThanDeckDepth : Rule<Deck>
    {
        public override IRuleResult Invoke()
        {
            // Strictly greater: a section as deep as the deck fails. An empty
            // section list passes.
            return new RuleResult(!this.Model.Sections.Any() || this.Model.Depth > this.Model.Sections.Max(s => s.Depth),
                "Validation_Deck_DepthMustBeGreaterThanSectionDepth");
        }
    }
}
