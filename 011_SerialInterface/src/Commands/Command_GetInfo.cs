namespace SerialInterface.Commands
{
    /// <summary>
    /// Device info request (message type 1); the subclass builds the request and reads the answer.
    /// </summary>
    public abstract class Command_GetInfo : Command
    {
        protected Command_GetInfo() : base(CommandTyp.QDI)
        {
        }
    }
}
