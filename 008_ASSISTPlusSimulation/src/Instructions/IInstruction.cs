using System;
using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Stellt eine Anweisung für den Pipettierroboter bereit.
    /// </summary>
    public interface IInstruction : IDisposable
    {
        
        InstructionType InstructionType { get; }
        PipettePosition Position { get; }
        ChannelConfiguration Channels { get; }
        IInstruction Reverse { get; }
        string DisplayText { get; }
    }
}
