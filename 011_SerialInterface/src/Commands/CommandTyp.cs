namespace SerialInterface.Commands
{
    /// <summary>
    /// kind of a command
    /// </summary>
    public enum CommandTyp
    {
        /// <summary>
        /// device info request
        /// </summary>
        QDI,
        FileListCommand,
        FileReadCommand,
        FileWriteCommand
    }
}
