using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Wirft die Spitze mit ihrem Inhalt ab.
    /// </summary>
    public class EjectTipInstruction : InstructionBase
    {
        /// <param name="position">Die Abwurfposition, <c>null</c> für den Abwurf des Geräts.</param>
        public EjectTipInstruction(PipettePosition position = null) : base(InstructionType.EjectTip, position, null)
        {
        }

        /// <inheritdoc />
        public override IInstruction Reverse => new LoadTipInstruction(Position);
    }
}
