/*
 * Runs in the report process and connects to the parent's two anonymous pipes from handle strings.
 * Start attaches the internal handler and then starts listening. That handler answers Startup_Ping
 * and moves Status through AwaitingInfo, AwaitingReport and GeneratingReport as SendInfo and
 * SendConfig arrive. It stores LocalizedResource_Return in RequestResult and marks Shutdown, then
 * passes every packet on to MessageReceived.
 */
using System;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.ReportInterface.Pipeline;

namespace ASSIST_Plus.ReportInterface.IPC
{
    public class PipeClient : IPCPipe<AnonymousPipeClientStream>
    {
        public const int RESOURCE_TIMEOUT = 2000;

        public static LogLevel DEBUG_LOGLEVEL;

        public static ReportDebugMode DEBUG_MODE;

        private PipeClient(string handleIn, string handleOut)
        {
            Status = IPCStatus.Startup;
            // This end only reads, so handleIn must be the client handle of the server's writing
            // pipe, and handleOut that of its reading pipe.
            var pipeClientIn = new AnonymousPipeClientStream(PipeDirection.In, handleIn);
            var pipeClientOut = new AnonymousPipeClientStream(PipeDirection.Out, handleOut);
            Pipe = new PipelineStream<AnonymousPipeClientStream>(pipeClientIn, pipeClientOut);
        }
        
        /// <summary>
        /// Starts an IPC Pipeline client according to the specified handles and optional message handler.
        /// </summary>
        public static PipeClient Start(string pipeHandleIn, string pipeHandleOut, MessageReceivedDelegate messageReceived = null)
        {
            var client = new PipeClient(pipeHandleIn, pipeHandleOut);
            if (messageReceived != null)
                client.MessageReceived += messageReceived;
            // The caller's handler was added first, but it is raised only at the end of
            // Pipe_MessageReceived, so it always sees the updated Status.
            client.Pipe.MessageReceived += client.Pipe_MessageReceived;
            client.Pipe.StartListening();
            return client;
        }

        private void Pipe_MessageReceived(object sender, DataPacket data)
        {
            switch (data.Command)
            {
                case IPCCommand.Startup_Ping:
                    // The reply goes out before Status changes, so the server may already reach
                    // ReadyToSendInfo while this client still shows Startup.
                    this.Pipe.SendMessage(IPCCommand.Startup_Reply);
                    this.Status = IPCStatus.Client_AwaitingInfo;
                    break;
                case IPCCommand.SendInfo:
                    this.Status = IPCStatus.Client_AwaitingReport;
                    break;
                case IPCCommand.SendConfig:
                    this.Status = IPCStatus.Client_GeneratingReport;
                    break;
                case IPCCommand.LocalizedResource_Return:
                    Console.WriteLine($"IPC Client -> Answer received");
                    // Pairs with IPCPipe.SendMessage(IPCCommand), which nulls RequestResult before
                    // a request goes out, so waiting code can treat a non-null value as the
                    // answer.
                    RequestResult = data;
                    break;
                case IPCCommand.Shutdown:
                    AssistIOBridge.WriteConsoleLog(PipeClient.DEBUG_LOGLEVEL, $"IPC Client -> Shutting down...");
                    this.Status = IPCStatus.ShuttingDown;
                    break;
            }

            // Raised for every packet, including commands the switch does not handle.
            MessageReceived?.Invoke(this, data);
        }

        public void NotifyReportGenerated()
        {
            // Only records the state; nothing is sent to the server.
            Status = IPCStatus.Client_AwaitingShutdown;
        }
        
        public override void Dispose()
        {
            if (this.Pipe != null)
            {
                this.Pipe.Close();
                this.Pipe.Dispose();
                this.Pipe = null;
            }
            this.Status = IPCStatus.None;
        }
    }
}
