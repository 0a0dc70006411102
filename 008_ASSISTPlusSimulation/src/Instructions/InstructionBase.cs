using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Gemeinsame Grundlage der <see cref="IInstruction"/>en: Typ, Position und Kanäle.
    /// </summary>
    public abstract class InstructionBase : IInstruction
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="InstructionBase"/>-Klasse.
        /// </summary>
        /// <param name="instructionType">Der Typ der Operation.</param>
        /// <param name="position">Die Position der Operation, <c>null</c> wenn sie an keinem Ort stattfindet.</param>
        /// <param name="channels">Die verwendeten Kanäle, <c>null</c> wenn die Operation keine verwendet.</param>
        protected InstructionBase(InstructionType instructionType, PipettePosition position, ChannelConfiguration channels)
        {
            InstructionType = instructionType;
            Position = position;
            Channels = channels;
        }

        /// <inheritdoc />
        public InstructionType InstructionType { get; }

        /// <inheritdoc />
        public PipettePosition Position { get; private set; }

        /// <inheritdoc />
        public ChannelConfiguration Channels { get; private set; }

        /// <summary>
        /// Die Instruktion, die die Wirkung dieser Instruktion auf Flüssigkeit und Spitze aufhebt;
        /// eine <see cref="NoOperationInstruction"/>, wenn sie keine solche Wirkung hat.
        /// </summary>
        public virtual IInstruction Reverse => new NoOperationInstruction();

        /// <inheritdoc />
        public virtual string DisplayText => $"{InstructionType} {PositionText}".TrimEnd();

        /// <summary>
        /// Abschnitt und erstes Well der <see cref="Position"/>, z.B. "Section 1 (0:2)".
        /// </summary>
        protected string PositionText => Position?.Section == null ? string.Empty : $"{Position.Section.Name} ({Position.Column}:{Position.Row})";

        /// <summary>
        /// Gibt die Position frei.
        /// </summary>
        public virtual void Dispose()
        {
            Position?.Dispose();
            Position = null;
            Channels = null;
        }
    }
}
