/*
 * Returns true only when well Size is no larger than both CollumnGap and RowGap; the row test is
 * written as "not greater", so a size equal to either gap passes.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MaxWellDiameterRule : Rule<Library.Labware.Plate.Plate>
    {

        public override IRuleResult Invoke()
        {
            return new RuleResult(Model.Wells.Size <= Model.Wells.CollumnGap && !(Model.Wells.Size > Model.Wells.RowGap), "Validation_Plate_WellsTooBig");
        }
    }
}
