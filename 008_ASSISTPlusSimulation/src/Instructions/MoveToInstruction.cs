using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Fährt die Pipette über die angegebene Position.
    /// </summary>
    public class MoveToInstruction : InstructionBase
    {
        public MoveToInstruction(PipettePosition position, ChannelConfiguration channels) : base(InstructionType.Move, position, channels)
        {
        }
    }
}
