/*
 * Produces no instructions for a step: the result is an empty instruction sequence paired with the
 * caller's tip flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;

namespace ASSIST_Plus.Simulation.Factories
{
    public class DummyInstructionFactory: InstructionFactoryBase
    {
        public DummyInstructionFactory(AssistConfig config, Step step) : base(config, step)
        {
        }

        public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
        {
            // Returning hasTip unchanged leaves the tip state exactly as the caller passed it.
            return Tuple.Create(Enumerable.Empty<IInstruction>(), hasTip);
        }
    }
}
