/*
 * Checks the well grid of a tubeholder against fixed edge limits and checks that wells are deep
 * enough for their bottom shape yet shallower than the holder. It computes the outer edges of the
 * first and last wells and a depth condition for the bottom shape, and passes only when every
 * comparison holds. Both outcomes carry the same message key.
 */
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.TubeholderValidation
{
    public sealed class WellFitRule : Rule<Tubeholder>
    {
        public override IRuleResult Invoke()
        {
            // Edges are well centres offset by half the well size, and the last well sits (count −
            // 1) gaps from the first: first X 14, gap 9, 12 columns and size 10 give edges at 9
            // and 118.
            double firstWell_MinX = Model.Wells.FirstHolePosition_X - Model.Wells.Size / 2;
            double firstWell_MinY = Model.Wells.FirstHolePosition_Y - Model.Wells.Size / 2;
            double lastWell_MaxX = Model.Wells.FirstHolePosition_X + Model.Wells.CollumnGap * (Model.Wells.CollumnCount - 1) + Model.Wells.Size / 2;
            double lastWell_MaxY = Model.Wells.FirstHolePosition_Y + Model.Wells.RowGap * (Model.Wells.RowCount - 1) + Model.Wells.Size / 2;

            // Bottom shapes without a case keep depth true; a VShape needs a total depth of at
            // least its V depth.
            bool depth = true;
            switch (Model.Wells.BottomShape)
            {
                case WellBottomShape.Circle:
                    depth = Model.Wells.Depth >= Model.Wells.Size / 2;
                    break;
                case WellBottomShape.Square:
                    depth = Model.Wells.Depth > 0;
                    break;
                case WellBottomShape.CShape:
                    depth = Model.Wells.Depth >= 1;
                    break;
                case WellBottomShape.VShape:
                    depth = Model.Wells.Depth - Model.Wells.VShapeDepth >= 0;
                    break;
            }

            // Each edge is compared with the constant 127 exactly as written, together with the
            // holder height and the shape depth condition.
            if (firstWell_MinX > 127
                && firstWell_MinY > 127
                && lastWell_MaxX < Model.Measurements.FootprintLengthMM - 127
                && lastWell_MaxY < Model.Measurements.FootprintWidthMM - 127
                && Model.Wells.Depth < Model.Measurements.HeightMM
                && depth)
            {
                return new RuleResult(true, "Validation_Tubeholder_WellsNotOnTubeholder");
            }
            return new RuleResult(false, "Validation_Tubeholder_WellsNotOnTubeholder");
        }
    }
}
