/*
 * Fails a tubeholder whose footprint width is zero or negative; VALUE is 0 and the comparison is
 * strict, so 0 fails and 0.1 passes.
 */
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.TubeholderValidation
{
    public sealed class MinTubeholderWidthRule : Rule<Tubeholder>
    {
        private const int VALUE = 0;

        public override IRuleResult Invoke()
        {
            return new RuleResult(Model.Measurements.FootprintWidthMM > VALUE, "Validation_Tubeholder_TooNarrow");
        }
    }
}
