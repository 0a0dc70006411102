/*
 * Returns true only when the plate's FootprintLengthMM is strictly below 38000, so a length of
 * exactly 38000 fails; the result carries the Validation_Plate_TooLong key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MaxPlateLengthRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 38000;

        /// <summary>
        /// Invoke the Max plate footprint length rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Measurements.FootprintLengthMM < VALUE), "Validation_Plate_TooLong");
        }
    }
}
