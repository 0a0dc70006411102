/*
 * Validates a tubeholder's well layout by comparing the well size with both gaps.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.TubeholderValidation
{
    public sealed class WellOverlapRule : Rule<Library.Labware.Tubeholder.Tubeholder>
    {
        private const int MIN_SEPARATION = 0;

        public override IRuleResult Invoke()
        {
            // Both comparisons are strict: size 10 with column gap 12 and row gap 10 fails.
            return new RuleResult(this.Model.Wells.Size < this.Model.Wells.CollumnGap && this.Model.Wells.Size < this.Model.Wells.RowGap, "Validation_Tubeholder_WellOverlap");
        }
    }
}
