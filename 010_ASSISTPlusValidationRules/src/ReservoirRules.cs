/*
 * Lists the rules a reservoir must pass: the shared name and part-number checks, well fit and
 * overlap, minimum compartment length and width, and minimum and maximum reservoir length and
 * width. The well rules here resolve through the ReservoirValidation namespace.
 */
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Validation.Rules.ReservoirValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules
{
    internal sealed class ReservoirRules : BaseRules<Reservoir>
    {
        /// <summary>
        /// Get all rules for reservoir
        /// </summary>
        public override IEnumerable<Rule<Reservoir>> GetRules()
        {
            yield return new LabwareNameRule<Reservoir>();
            yield return new LabwarePartNumberRule<Reservoir>();
            yield return new WellFitRule();
            yield return new WellOverlapRule();
            yield return new MinReservoirLengthRule();
            yield return new MinReservoirWidthRule();
            yield return new MinCompartmentLength();
            yield return new MinCompartmentWidth();
            yield return new MaxReservoirLengthRule();
            yield return new MaxReservoirWidthRule();
        }
    }
}
