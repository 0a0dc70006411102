/*
 * Checks that a reservoir's wells lie inside its footprint with a margin of more than 127 on each
 * side and are shallower than the reservoir, with any positive depth accepted.
 */
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    public sealed class WellFitRule : Rule<Reservoir>
    {
        public override IRuleResult Invoke()
        {
            var x = Model.Wells.FirstHolePosition_X;
            var y = Model.Wells.FirstHolePosition_Y;
            // The box starts at the first hole position itself, not at a centre, and adds a full
            // Size after the last column; y2 uses the well Length, with no row count involved.
            var x2 = Model.Wells.FirstHolePosition_X + (Model.Wells.CollumnGap * (Model.Wells.CollumnCount - 1)) + Model.Wells.Size;
            var y2 = Model.Wells.FirstHolePosition_Y + Model.Wells.Length;
            var verticalFit = (Model.Wells.Depth > 0);

            if ((x > 127 && y > 127 && x2 < Model.Measurements.FootprintLengthMM - 127 && y2 < Model.Measurements.FootprintWidthMM - 127 && Model.Wells.Depth < Model.Measurements.HeightMM) && verticalFit)
            {
                return new RuleResult(true, "Validation_Reservoir_WellsNotOnReservoir");
            }
            return new RuleResult(false, "Validation_Reservoir_WellsNotOnReservoir");
        }
    }
}
