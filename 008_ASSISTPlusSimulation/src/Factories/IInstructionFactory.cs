using System;
using System.Collections.Generic;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Simulation.Instructions;

namespace ASSIST_Plus.Simulation.Factories
{
    /// <summary>
    /// Stellt eine Fabrik für <see cref="IInstruction" />en bereit.
    /// </summary>
    public interface IInstructionFactory
    {

        /// <summary>
        /// Settings the instructions are built from; the step is the one being turned into
        /// instructions.
        /// </summary>
        AssistConfig Config { get; }
        Step Step { get; }

        /// <summary>
        /// Takes whether a tip is loaded beforehand and returns the instructions plus whether a tip
        /// remains loaded afterwards.
        /// </summary>
        Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip);

    }
}
