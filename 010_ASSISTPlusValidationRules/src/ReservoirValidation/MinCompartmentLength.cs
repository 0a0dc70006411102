using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;

namespace ASSIST_Plus.Validation.Rules.ReservoirValidation
{
    /// <summary>
    /// Checks if the compartment of the reservoir has a proper x value
    /// </summary>
    public sealed class MinCompartmentLength : Rule<Library.Labware.Reservoir.Reservoir>
    {
        /// <summary>
        /// The compartment length must be strictly positive, so a zero-length compartment fails.
        /// </summary>
        private const int VALUE = 0;

        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            return new RuleResult(Model.Wells.Length > VALUE, "Validation_Reservoir_CompartmentTooShort");
        }
    }
}
