/*
 * Limits well columns with a strict comparison: CollumnCount 31 passes, while 32 or more fails and
 * carries the Validation_Plate_TooManyColumns key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public class MaxWellColumnCountRule : Rule<Library.Labware.Plate.Plate>
    {
        private const int VALUE = 32;

        /// <summary>
        /// Invoke the Max column rule
        /// </summary>   
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.CollumnCount < VALUE), "Validation_Plate_TooManyColumns");
        }
    }
}
