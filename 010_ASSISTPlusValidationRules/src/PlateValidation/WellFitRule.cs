/*
 * Checks that a plate's well grid lies inside its footprint with a margin, is shallower than the
 * plate, and is deep enough for its bottom shape. The grid's bounding box runs from the first
 * well's centre minus half a well to the last well's centre plus half a well.
 */
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class WellFitRule : Rule<Library.Labware.Plate.Plate>
    {

        public override IRuleResult Invoke()
        {
            var x = Model.Wells.FirstHolePosition_X - Model.Wells.Size / 2;
            var y = Model.Wells.FirstHolePosition_Y - Model.Wells.Size / 2;
            // The last column's centre is the first plus (CollumnCount − 1) gaps; e.g. X 1000, gap
            // 900, 12 columns and Size 600 give x2 = 1000 + 9900 + 300 = 11200.
            var x2 = Model.Wells.FirstHolePosition_X + (Model.Wells.CollumnGap * (Model.Wells.CollumnCount - 1)) + Model.Wells.Size / 2;
            var y2 = Model.Wells.FirstHolePosition_Y + (Model.Wells.RowGap * (Model.Wells.RowCount - 1)) + Model.Wells.Size / 2;
            var verticalFit = true;

            // A shape not listed leaves verticalFit true; a circle needs Depth of at least half
            // the Size, and a V shape needs Depth of at least VShapeDepth.
            switch (Model.Wells.BottomShape)
            {
                case WellBottomShape.Circle:
                    verticalFit = (Model.Wells.Depth >= Model.Wells.Size / 2);
                    break;
                case WellBottomShape.Square:
                    verticalFit = (Model.Wells.Depth > 0);
                    break;
                case WellBottomShape.CShape:
                    verticalFit = (Model.Wells.Depth >= 1);
                    break;
                case WellBottomShape.VShape:
                    verticalFit = ((Model.Wells.Depth - Model.Wells.VShapeDepth) >= 0);
                    break;
            }

            // Each edge must sit more than 127 inside the footprint, and Depth must be below
            // HeightMM; both branches carry the same key, only the flag differs.
            if ((x > 127 && y > 127 && x2 < Model.Measurements.FootprintLengthMM - 127 && y2 < Model.Measurements.FootprintWidthMM - 127 && Model.Wells.Depth < Model.Measurements.HeightMM) && verticalFit)
            {
                return new RuleResult(true, "Validation_Plate_WellsNotOnPlate");
            }
            return new RuleResult(false, "Validation_Plate_WellsNotOnPlate");
        }
    }
}
