/*
 * Limits well rows with a strict comparison: RowCount 47 passes, while 48 or more fails and
 * carries the Validation_Plate_TooManyRows key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MaxWellRowCountRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 48;

        /// <summary>
        /// Invoke the max row rule
        /// </summary>   
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.RowCount < VALUE), "Validation_Plate_TooManyRows");
        }
    }
}
