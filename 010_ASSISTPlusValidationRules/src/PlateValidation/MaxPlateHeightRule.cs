/*
 * Returns true only when the plate's HeightMM is strictly below 12500, so a height of exactly
 * 12500 fails; the result carries the Validation_Plate_TooHigh key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MaxPlateHeightRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 12500;

        /// <summary>
        /// Invoke the Max plate height rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Measurements.HeightMM < VALUE), "Validation_Plate_TooHigh");
        }
    }
}
