/*
 * Checks that each section lies inside the usable deck area, with X from 300 to 36500 and Y from
 * 300 to 17000. It stops at the first section that does not fit.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.DeckValidation
{
    public sealed class SectionsAreOnDeck : Rule<Deck>
    {
        private const int MIN_X = 300;
        private const int MIN_Y = 300;
        private const int MAX_X = 36500;
        private const int MAX_Y = 17000;

        public override IRuleResult Invoke()
        {
            // Returns on the first section that is off the deck, so one failure is reported at
            // most. An empty list skips the loop and passes.
            foreach (var section in this.Model.Sections)
            {
                if (section.Location_Y < MIN_Y || section.Location_X < MIN_X)
                {
                    return new RuleResult(false, "Validation_Deck_SectionsNotOnDeck");
                }
                // A section's far edge is its Width added to Location_Y and its Length added to
                // Location_X. For example, Location_Y 16000 with Width 1500 reaches 17500, which
                // is past 17000, so the section fails.
                if (section.Width + section.Location_Y > MAX_Y || section.Length + section.Location_X > MAX_X)
                {
                    return new RuleResult(false, "Validation_Deck_SectionsNotOnDeck");
                }
            }

            // The passing result carries the same message key as the failures.
            return new RuleResult(true, "Validation_Deck_SectionsNotOnDeck");
        }
    }
}
