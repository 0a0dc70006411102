using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Determines whether the reservoir is shorter than the max. accepted size for a reservoir.
    /// </summary>
    public class MaxReservoirLengthRule : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// The footprint length must be strictly below this limit; a value equal to it fails.
        /// </summary>
        private const int VALUE = 38000;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            return new RuleResult(Model.Measurements.FootprintLengthMM < VALUE, "Validation_Reservoir_TooLong");
        }
    }
}
