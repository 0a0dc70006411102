using SerialInterface.Commands;

namespace SerialInterface
{
    /// <summary>
    /// a command was answered; sender is "SerialInterface"
    /// </summary>
    public delegate void OnAnswerReceived(object sender, Command cmd);

    /// <summary>
    /// a command failed; sender is "SerialInterface"
    /// </summary>
    public delegate void OnErrorDetected(object sender, Command cmd, ErrorCode code);
}
