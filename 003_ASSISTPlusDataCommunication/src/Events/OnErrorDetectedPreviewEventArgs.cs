/*
 * Describes an error before full handling, with the port given only by name and no command
 * attached. The message is either passed in or built from the code and that port name.
 */
using SerialInterface;
namespace ASSIST_Plus.Data.Communication.Events
{
    public struct OnErrorDetectedPreviewEventArgs
    {
        public ErrorCode ErrorCode { get; private set; }

        public string SourcePort { get; private set; }

        public string Message { get; private set; }

        public bool Handled { get; set; }

        public OnErrorDetectedPreviewEventArgs(ErrorCode errorCode, string sourcePort, bool handled)
        {
            ErrorCode = errorCode;
            SourcePort = sourcePort;
            // This uses the same pattern as the full error args. A null sourcePort joins in as an
            // empty string, giving e.g. "<code> on ".
            Message = errorCode.ToString() + " on " + sourcePort;
            Handled = handled;
        }

        public OnErrorDetectedPreviewEventArgs(ErrorCode errorCode, string sourcePort, string message, bool handled)
        {
            ErrorCode = errorCode;
            SourcePort = sourcePort;
            Message = message;
            Handled = handled;
        }
    }
}
