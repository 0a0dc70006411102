/*
 * Requires at least one well column: CollumnCount must be strictly above zero, otherwise the
 * result is false with the Validation_Plate_TooFewColumns key.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.PlateValidation
{
    public sealed class MinWellColumnCountRule : Rule<Library.Labware.Plate.Plate>
    {
        /// <summary>
        /// Declared public, unlike the private limits in the other plate rules, so it is visible
        /// outside the class.
        /// </summary>
        public const int VALUE = 0;

        /// <summary>
        /// Invoke the min column
        /// </summary>   
        /// <returns>Returns the result</returns>
        public override IRuleResult Invoke()
        {
            return new RuleResult((Model.Wells.CollumnCount > VALUE), "Validation_Plate_TooFewColumns");
        }
    }
}
