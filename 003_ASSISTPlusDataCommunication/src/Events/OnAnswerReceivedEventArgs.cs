/*
 * Carries a command's answer and the name of the port it came from. Because this is a struct, a
 * handler that sets Handled changes only its own copy.
 */
using SerialInterface.Commands;
namespace ASSIST_Plus.Data.Communication.Events
{
    public struct OnAnswerReceivedEventArgs
    {
        public Command Command { get; private set; }
        public string SourcePort { get; private set; }

        public bool Handled { get; set; }

        public OnAnswerReceivedEventArgs(Command command, string sourcePort, bool handled)
        {
            Command = command;
            SourcePort = sourcePort;
            Handled = handled;
        }
    }
}
