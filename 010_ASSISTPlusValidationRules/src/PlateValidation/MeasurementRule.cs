/*
 * Returns true only when both FootprintLength and FootprintWidth are below 100; it reads the
 * unsuffixed properties, not the MM ones the neighbouring plate rules use.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MeasurementRule : Rule<Library.Labware.Plate.Plate>
    {

        public override IRuleResult Invoke()
        {
            return new RuleResult(Model.Measurements.FootprintLength < 100 && Model.Measurements.FootprintWidth < 100, "Validation_Plate_Measurement");
        }
    }
}
