/*
 * Returns true only when FootprintLengthMM is strictly greater than zero, so a zero or negative
 * length fails with the Validation_Plate_TooShort key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MinPlateLengthRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 0;

        /// <summary>
        /// Invoke the Min plate footprint length rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Measurements.FootprintLengthMM > VALUE), "Validation_Plate_TooShort");
        }
    }
}
