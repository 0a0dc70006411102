/*
 * Requires at least one well column: with VALUE 0 and a strict comparison, a CollumnCount of 0
 * fails and 1 passes.
 */
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.TubeholderValidation
{
    public sealed class MinWellColumnCountRule : Rule<Tubeholder>
    {
        private const int VALUE = 0;

        public override IRuleResult Invoke()
        {
            return new RuleResult(Model.Wells.CollumnCount > VALUE, "Validation_Tubeholder_TooFewColumns");
        }
    }
}
