/*
 * Carries the same command, port name and Handled flag as the answer args. As a struct, it is
 * copied into each handler, so Handled set there stays local.
 */
using SerialInterface.Commands;
namespace ASSIST_Plus.Data.Communication.Events
{
    public struct OnAnswerReceivedPreviewEventArgs
    {
        public Command Command { get; private set; }

        public string SourcePort { get; private set; }

        public bool Handled { get; set; }

        public OnAnswerReceivedPreviewEventArgs(Command command, string sourcePort, bool handled)
        {
            Command = command;
            SourcePort = sourcePort;
            Handled = handled;
        }
    }
}
