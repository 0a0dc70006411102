/*
 * Lists the rules a tubeholder must pass: the shared name and part-number checks, a positive
 * footprint, at least one row and column, then well fit and overlap. These rule classes come from
 * the TubeholderValidation namespace.
 */
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Validation.Rules.TubeholderValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules
{
    internal sealed class TubeholderRules : BaseRules<Tubeholder>
    {
        /// <summary>
        /// Get all rules for tubeholder
        /// </summary>
        public override IEnumerable<Rule<Tubeholder>> GetRules()
        {
            yield return new LabwareNameRule<Tubeholder>();
            yield return new LabwarePartNumberRule<Tubeholder>();
            yield return new MinTubeholderLengthRule();
            yield return new MinTubeholderWidthRule();
            yield return new MinWellColumnCountRule();
            yield return new MinWellRowCountRule();
            yield return new WellFitRule();
            yield return new WellOverlapRule();
        }
    }
}
