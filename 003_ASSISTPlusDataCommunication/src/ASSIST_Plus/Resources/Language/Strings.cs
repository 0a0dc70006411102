namespace ASSIST_Plus.Resources.Language
{
    /// <summary>
    /// Keys of the texts that <see cref="ASSIST_Plus.Data.Communication.CommunicationManager.SetBusyTextAction"/>
    /// passes on; the program looks them up in its own resources.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// no arguments
        /// </summary>
        public const string Transfer_Busy_InitializingTransfer = nameof(Transfer_Busy_InitializingTransfer);

        /// <summary>
        /// {0} port name, {1} number of the port, {2} number of ports
        /// </summary>
        public const string Transfer_Busy_InitializingCOMPorts = nameof(Transfer_Busy_InitializingCOMPorts);
    }
}
