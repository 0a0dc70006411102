/*
 * Base for both ends of the pipe link: holds the current Status, the framed PipelineStream, the
 * last answer to a request in RequestResult, and the handler that receives each packet.
 */
using System;
using System.IO.Pipes;
using ASSIST_Plus.ReportInterface.Pipeline;

namespace ASSIST_Plus.ReportInterface.IPC
{
    public abstract class IPCPipe<T> : IDisposable where T : PipeStream
    {
        public IPCStatus Status { get; protected set; }

        public PipelineStream<T> Pipe { get; protected set; }

        public DataPacket? RequestResult { get; protected set; }
        
        public MessageReceivedDelegate MessageReceived;
        
        public void SendMessage(IPCCommand command)
        {
            // Clears the previous answer first, so a non-null RequestResult afterwards comes from
            // a reply that arrived after this send.
            RequestResult = null;
            Pipe.SendMessage(command);
        }
        
        public void SendMessage(DataPacket data)
        {
            Pipe.SendMessage(data);
        }

        public abstract void Dispose();
    }
}
