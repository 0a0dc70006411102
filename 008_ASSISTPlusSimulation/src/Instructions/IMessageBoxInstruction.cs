/*
 * Instruction that shows a message for DisplayDuration, with a writable RemainingDuration counter.
 */
using System;

namespace ASSIST_Plus.Simulation.Instructions
{
    public interface IMessageBoxInstruction : IInstruction
    {
        string Message { get; }
        TimeSpan DisplayDuration { get; }
        int RemainingDuration { get; set; }
    }
}
