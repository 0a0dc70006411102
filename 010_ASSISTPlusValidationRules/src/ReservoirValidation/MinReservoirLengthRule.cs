/*
 * Checks that a reservoir's footprint length is strictly positive, reporting
 * "Validation_Reservoir_TooShort" otherwise.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Determines whether the reservoir has a length greater than 0.
    /// </summary>
    public sealed class MinReservoirLengthRule : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// Exclusive lower bound, so a length of exactly 0 fails.
        /// </summary>
        public const int VALUE = 0;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            // A length of 0 or any negative value gives a false result.
            return new RuleResult(Model.Measurements.FootprintLengthMM > VALUE, "Validation_Reservoir_TooShort");
        }
    }
}
