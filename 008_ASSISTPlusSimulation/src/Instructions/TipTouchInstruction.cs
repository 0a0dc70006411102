using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Streift die Spitze an der Position ab (Flüssigkeit oder Wellwand).
    /// </summary>
    public class TipTouchInstruction : InstructionBase
    {
        public TipTouchInstruction(PipettePosition position, ChannelConfiguration channels, TipTouchConfiguration tipTouch)
            : base(InstructionType.TipTouch, position, channels)
        {
            TipTouch = tipTouch;
        }

        /// <summary>
        /// Art, Höhe und Abstand des Abstreifens.
        /// </summary>
        public TipTouchConfiguration TipTouch { get; }
    }
}
