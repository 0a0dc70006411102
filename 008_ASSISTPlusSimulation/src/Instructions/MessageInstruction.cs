using System;
using System.Linq;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Zeigt dem Anwender eine Meldung an.
    /// </summary>
    public class MessageInstruction : InstructionBase, IMessageBoxInstruction
    {
        /// <summary>
        /// Wie lange eine Meldung in der Simulation angezeigt wird.
        /// </summary>
        public static readonly TimeSpan MESSAGEDISPLAY_DURATION = TimeSpan.FromSeconds(5);

        public MessageInstruction(string caption, string message, string description, string url, TimeSpan displayDuration)
            : base(InstructionType.Message, null, null)
        {
            Caption = caption;
            Message = message;
            Description = description;
            Url = url;
            DisplayDuration = displayDuration;
            RemainingDuration = (int)displayDuration.TotalSeconds;
        }

        public string Caption { get; }

        /// <inheritdoc />
        public string Message { get; }

        public string Description { get; }

        /// <summary>
        /// Adresse einer Hilfe zur Meldung; <c>null</c> wenn es keine gibt.
        /// </summary>
        public string Url { get; }

        /// <inheritdoc />
        public TimeSpan DisplayDuration { get; }

        /// <summary>
        /// Verbleibende Anzeigedauer in Sekunden; beginnt bei <see cref="DisplayDuration"/>.
        /// </summary>
        public int RemainingDuration { get; set; }

        /// <inheritdoc />
        public override string DisplayText => string.Join(" ", new[] { InstructionType.ToString(), Caption, Message, Description }.Where(t => !string.IsNullOrWhiteSpace(t)));
    }
}
