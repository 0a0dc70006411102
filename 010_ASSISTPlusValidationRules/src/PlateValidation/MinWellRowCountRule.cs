/*
 * Requires at least one well row: RowCount must be strictly above zero, otherwise the result is
 * false with the Validation_Plate_TooFewRows key. VALUE is public, so it is visible outside the
 * class.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MinWellRowCountRule : Rule<Library.Labware.Plate.Plate>
    {
        public const int VALUE = 0;

        /// <summary>
        /// Invoke the min row rule
        /// </summary>   
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.RowCount > VALUE), "Validation_Plate_TooFewRows");
        }
    }
}
