/*
 * Returns true only when Size is strictly below both CollumnGap and RowGap, so a well as wide as
 * either gap fails with the Validation_Plate_WellOverlap key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation

{
    public sealed class WellOverlapRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int MIN_SEPARATION = 0;
        public override IRuleResult Invoke()
        {
            return new RuleResult(Model.Wells.Size < Model.Wells.CollumnGap && Model.Wells.Size < Model.Wells.RowGap, "Validation_Plate_WellOverlap");
        }
    }
}
