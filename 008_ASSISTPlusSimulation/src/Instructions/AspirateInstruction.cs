using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Nimmt ein Volumen an der Position in die Spitze auf.
    /// </summary>
    public class AspirateInstruction : InstructionBase
    {
        /// <param name="position">Die Position, an der aspiriert wird.</param>
        /// <param name="channels">Die verwendeten Kanäle.</param>
        /// <param name="volume">Das Volumen je Kanal in 0,01 µl.</param>
        /// <param name="leveling">Die Höhen, zwischen denen aspiriert wird.</param>
        /// <param name="returnToTravelHeight"><c>true</c>, wenn die Pipette danach auf Fahrhöhe zurückkehrt; <c>false</c>, wenn an derselben Stelle eine weitere Operation folgt.</param>
        public AspirateInstruction(PipettePosition position, ChannelConfiguration channels, int volume, LevelingConfiguration leveling, bool returnToTravelHeight = true)
            : base(InstructionType.Aspirate, position, channels)
        {
            Volume = volume;
            Leveling = leveling;
            ReturnToTravelHeight = returnToTravelHeight;
        }

        /// <summary>
        /// Das Volumen je Kanal in 0,01 µl.
        /// </summary>
        public int Volume { get; }

        /// <summary>
        /// Die Höhen, zwischen denen aspiriert wird; <c>null</c> wenn keine angegeben sind.
        /// </summary>
        public LevelingConfiguration Leveling { get; }

        /// <summary>
        /// <c>true</c>, wenn die Pipette danach auf Fahrhöhe zurückkehrt.
        /// </summary>
        public bool ReturnToTravelHeight { get; }

        /// <inheritdoc />
        public override IInstruction Reverse => new DispenseInstruction(Position, Channels, Volume, Leveling?.Reverse(), ReturnToTravelHeight);

        /// <inheritdoc />
        public override string DisplayText => $"{InstructionType} {Volume / 100.0:0.##} µl {PositionText}".TrimEnd();
    }
}
