/*
 * A reservoir with zero or one column always passes; otherwise Size must be strictly below
 * CollumnGap. Rows are not compared.
 */
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    public sealed class WellOverlapRule : Rule<Reservoir>
    {
        private const int MIN_SEPARATION = 0;
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.CollumnCount <= 1 || Model.Wells.Size < Model.Wells.CollumnGap), "Validation_Reservoir_WellOverlap");
        }
    }
}
