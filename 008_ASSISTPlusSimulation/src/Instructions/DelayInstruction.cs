using System;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Wartet die eingestellte Zeit; die Simulation zeigt die Wartezeit als Meldung an.
    /// </summary>
    public class DelayInstruction : InstructionBase, IMessageBoxInstruction
    {
        /// <param name="delayTime">Die Wartezeit in Sekunden.</param>
        /// <param name="continueOnRun"><c>true</c>, wenn das Gerät danach selbst weiterläuft.</param>
        /// <param name="displayDuration">Wie lange die Meldung in der Simulation angezeigt wird.</param>
        public DelayInstruction(int delayTime, bool continueOnRun, TimeSpan displayDuration)
            : base(InstructionType.Delay, null, null)
        {
            DelayTime = delayTime;
            ContinueOnRun = continueOnRun;
            DisplayDuration = displayDuration;
            RemainingDuration = (int)displayDuration.TotalSeconds;
        }

        /// <summary>
        /// Die Wartezeit in Sekunden.
        /// </summary>
        public int DelayTime { get; }

        /// <summary>
        /// <c>true</c>, wenn das Gerät nach der Wartezeit selbst weiterläuft.
        /// </summary>
        public bool ContinueOnRun { get; }

        /// <inheritdoc />
        public string Message => $"{DelayTime} s";

        /// <inheritdoc />
        public TimeSpan DisplayDuration { get; }

        /// <summary>
        /// Verbleibende Anzeigedauer in Sekunden; beginnt bei <see cref="DisplayDuration"/>.
        /// </summary>
        public int RemainingDuration { get; set; }

        /// <inheritdoc />
        public override string DisplayText => $"{InstructionType} {Message}";
    }
}
