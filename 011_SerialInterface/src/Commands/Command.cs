namespace SerialInterface.Commands
{
    /// <summary>
    /// base class of all commands sent through <see cref="SerialInterface"/>
    /// </summary>
    public abstract class Command
    {
        /// <summary>
        /// kind of the command
        /// </summary>
        public CommandTyp Typ { get; private set; }

        /// <summary>
        /// A new command starts in Request; SerialInterface sends it only in that state and reports
        /// it as answered once DeserializeData has set Response.
        /// </summary>
        public CommandState State { get; protected set; } = CommandState.Request;

        protected Command(CommandTyp typ)
        {
            Typ = typ;
        }

        /// <summary>
        /// reads the response of the device into the command and sets the new state
        /// </summary>
        /// <param name="response">message type, data and error code of the response</param>
        public abstract void DeserializeData(SerialInterface.RequestResponsedata response);

        /// <summary>
        /// returns the request to send (null if there is nothing to send)
        /// </summary>
        public abstract SerialInterface.RequestResponsedata GetMessageData();
    }
}
