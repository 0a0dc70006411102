using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Determines whether the reservoir has a smaller width than the max. accepted value for a reservoir.
    /// </summary>
    public class MaxReservoirWidthRule : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// The width must be strictly below this limit.
        /// </summary>
        private const int VALUE = 17300;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            return new RuleResult(Model.Measurements.FootprintWidthMM < VALUE, "Validation_Reservoir_TooWide");
        }
    }
}
