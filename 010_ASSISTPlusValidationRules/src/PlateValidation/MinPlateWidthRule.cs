/*
 * Returns true only when FootprintWidthMM is strictly greater than zero, so a zero or negative
 * width fails with the Validation_Plate_TooNarrow key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MinPlateWidthRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 0;

        /// <summary>
        /// Invoke the Min plate footprint width rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Measurements.FootprintWidthMM > VALUE), "Validation_Plate_TooNarrow");
        }
    }
}
