namespace SerialInterface.Commands
{
    /// <summary>
    /// Life of a command: Request (waiting to be sent), Message (sent, waiting for the answer),
    /// Response (answered) or one of the error states.
    /// </summary>
    public enum CommandState
    {
        Request,
        Message,
        Response,
        /// <summary>
        /// the request could not be built or the response could not be read
        /// </summary>
        ErrorMessageData,
        /// <summary>
        /// the answer came from a device that is not known
        /// </summary>
        ErrorUnknownDevice
    }
}
