/*
 * Checks that a reservoir's footprint width is strictly positive, reporting
 * "Validation_Reservoir_TooNarrow" otherwise.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Determines whether the reservoir has a width greater than 0.
    /// </summary>
    public sealed class MinReservoirWidthRule : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// Exclusive lower bound, so a width of exactly 0 fails.
        /// </summary>
        public const int VALUE = 0;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            // A width of 0 or any negative value gives a false result.
            return new RuleResult(Model.Measurements.FootprintWidthMM > VALUE, "Validation_Reservoir_TooNarrow");
        }
    }
}
