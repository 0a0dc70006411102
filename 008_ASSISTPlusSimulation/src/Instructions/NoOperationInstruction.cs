namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Instruktion ohne Operation; steht am Anfang jeder <see cref="InstructionCollection"/>.
    /// </summary>
    public class NoOperationInstruction : InstructionBase
    {
        public NoOperationInstruction() : base(InstructionType.None, null, null)
        {
        }

        /// <inheritdoc />
        public override IInstruction Reverse => this;

        /// <inheritdoc />
        public override string DisplayText => string.Empty;
    }
}
