/*
 * Lists the rules a deck must pass: the shared name and part-number checks, then section count,
 * placement, width and length rules. GetRules is an iterator, so new rule objects are created each
 * time it is enumerated.
 */
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.DeckValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules
{
    internal sealed class DeckRules : BaseRules<Deck>
    {
        /// <summary>
        /// Get all rules for deck
        /// </summary>
        public override IEnumerable<Rule<Deck>> GetRules()
        {
            yield return new LabwareNameRule<Deck>();
            yield return new LabwarePartNumberRule<Deck>();
            yield return new MinSectionCountRule();
            yield return new MaxSectionCountRule();
            yield return new SectionsAreOnDeck();
            yield return new MinSectionWidthRule();
            yield return new MinSectionLengthRule();
        }
    }
}
