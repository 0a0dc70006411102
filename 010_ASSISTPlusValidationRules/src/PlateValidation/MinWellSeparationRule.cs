/*
 * Returns true only when both CollumnGap and RowGap are at least 225; the row test is written as
 * "not less than", so a gap of exactly 225 passes on either axis.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MinWellSeparationRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 225;

        /// <summary>
        /// Invoke the minimum separation between wells rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.CollumnGap >= VALUE && !(Model.Wells.RowGap < VALUE)), "Validation_Plate_WellsTooClose");
        }
    }
}
