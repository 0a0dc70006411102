/*
 * Returns true only when well Size is at least 225; unlike the strict maximum rules, a size of
 * exactly 225 passes, and smaller wells fail with Validation_Plate_WellsTooSmall.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MinWellDiameterRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 225;

        /// <summary>
        /// Invoke the Min well diameter rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.Size >= VALUE), "Validation_Plate_WellsTooSmall");
        }
    }
}
