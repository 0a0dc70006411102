/*
 * One IPC message: a command plus a payload whose length goes into the frame header. Empty, with
 * command None, means nothing was received.
 */
namespace ASSIST_Plus.ReportInterface.Pipeline
{
    public struct DataPacket
    {
        public DataPacket(IPCCommand command)
        {
            Command = command;
            Data = new byte[0];
        }

        public DataPacket(IPCCommand command, byte[] buffer)
        {
            Command = command;
            Data = buffer;
        }
        
        public IPCCommand Command { get; }

        /// <summary>
        /// Guards against a null Data, as in default(DataPacket), by reporting 0.
        /// </summary>
        public int Length => Data?.Length ?? 0;

        public byte[] Data { get; }

        public static readonly DataPacket Empty = new DataPacket(IPCCommand.None);
    }
}
