using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Checks if the compartment of the reservoir has a proper y value
    /// </summary>
    public sealed class MinCompartmentWidth : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// The compartment size must be strictly positive, so zero fails with the
        /// CompartmentTooNarrow key.
        /// </summary>
        private const int VALUE = 0;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            return new RuleResult(Model.Wells.Size > VALUE, "Validation_Reservoir_CompartmentTooNarrow");
        }
    }
}
