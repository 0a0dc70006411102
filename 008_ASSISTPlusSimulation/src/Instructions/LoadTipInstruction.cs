using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Nimmt eine neue Spitze auf.
    /// </summary>
    public class LoadTipInstruction : InstructionBase
    {
        /// <param name="position">Die Position der Spitzen, <c>null</c> für die Spitzenaufnahme des Geräts.</param>
        public LoadTipInstruction(PipettePosition position = null) : base(InstructionType.LoadTip, position, null)
        {
        }

        /// <inheritdoc />
        public override IInstruction Reverse => new EjectTipInstruction(Position);
    }
}
