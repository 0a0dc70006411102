using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Mischt an der Position durch wiederholtes Aspirieren und Dispensieren.
    /// </summary>
    public class MixInstruction : InstructionBase
    {
        /// <param name="position">Die Position, an der gemischt wird.</param>
        /// <param name="channels">Die verwendeten Kanäle.</param>
        /// <param name="leveling">Die Höhen, zwischen denen gemischt wird.</param>
        /// <param name="mixConfiguration">Zyklen, Pause und Volumen des Mischens.</param>
        /// <param name="returnToTravelHeight"><c>true</c>, wenn die Pipette danach auf Fahrhöhe zurückkehrt; <c>false</c>, wenn an derselben Stelle eine weitere Operation folgt.</param>
        public MixInstruction(PipettePosition position, ChannelConfiguration channels, LevelingConfiguration leveling, MixConfiguration mixConfiguration, bool returnToTravelHeight = true)
            : base(InstructionType.Mix, position, channels)
        {
            Leveling = leveling;
            MixConfiguration = mixConfiguration;
            ReturnToTravelHeight = returnToTravelHeight;
        }

        /// <summary>
        /// Die Höhen, zwischen denen gemischt wird; <c>null</c> wenn keine angegeben sind.
        /// </summary>
        public LevelingConfiguration Leveling { get; }

        /// <summary>
        /// Zyklen, Pause und Volumen des Mischens.
        /// </summary>
        public MixConfiguration MixConfiguration { get; }

        /// <summary>
        /// <c>true</c>, wenn die Pipette danach auf Fahrhöhe zurückkehrt.
        /// </summary>
        public bool ReturnToTravelHeight { get; }
    }
}
