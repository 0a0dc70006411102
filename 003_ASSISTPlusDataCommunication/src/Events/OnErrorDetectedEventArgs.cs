/*
 * Describes an error on a port: the error code, the Port object it came from, the command
 * involved, a text message and a settable Handled flag. One constructor takes the message
 * directly, and the other builds it from the code and port.
 */
using SerialInterface;
using SerialInterface.Commands;
namespace ASSIST_Plus.Data.Communication.Events
{
    public struct OnErrorDetectedEventArgs
    {
        public SerialInterface.ErrorCode ErrorCode { get; private set; }

        public Port SourcePort { get; private set; }

        public Command Command { get; private set; }

        public string Message { get; private set; }

        public bool Handled { get; set; }

        public OnErrorDetectedEventArgs(SerialInterface.ErrorCode errorCode, Port sourcePort, SerialInterface.Commands.Command command, bool handled)
        {
            ErrorCode = errorCode;
            SourcePort = sourcePort;
            Command = command;
            // The built text is the error code's name, then " on ", then the port formatted
            // through its own ToString.
            Message = string.Format("{0} on {1}", errorCode.ToString(), sourcePort);
            Handled = handled;
        }

        public OnErrorDetectedEventArgs(SerialInterface.ErrorCode errorCode, Port sourcePort, SerialInterface.Commands.Command command, string message, bool handled)
        {
            ErrorCode = errorCode;
            SourcePort = sourcePort;
            Command = command;
            Message = message;
            Handled = handled;
        }
    }
}
