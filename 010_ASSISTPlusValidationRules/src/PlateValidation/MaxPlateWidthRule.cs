/*
 * Returns true only when the plate's FootprintWidthMM is strictly below 17300, so a width of
 * exactly 17300 fails; the result carries the Validation_Plate_TooWide key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MaxPlateWidthRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 17300;

        /// <summary>
        /// Invoke the Max plate footprint width rule
        /// </summary>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Measurements.FootprintWidthMM < VALUE), "Validation_Plate_TooWide");
        }
    }
}
