/*
 * Launches the report process as a child and talks to it over two anonymous pipes. Start builds
 * the server, creates both pipes, passes their client handles to the child in a container
 * argument, starts listening and sends Startup_Ping. Replies move Status to ReadyToSendInfo after
 * Startup_Reply, ReadyToSendReport after SendInfo_Success and Waiting after SendConfig_Success,
 * while SendInfo and SendConfig push the payloads. The most recently started server is kept in
 * Instance, so CancelCurrentReportProcess can kill its child.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using ASSIST_Plus.Library;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface.Pipeline;

namespace ASSIST_Plus.ReportInterface.IPC
{
    public class PipeServer : IPCPipe<AnonymousPipeServerStream>
    {
        private Process _process;

        private static PipeServer _instance;

        /// <summary>
        /// Only prepares the process. Nothing runs and Pipe stays null until the private Start.
        /// </summary>
        private PipeServer(string processPath, ParameterContainer parameterContainer, AssistIOBridge.InfoContainer info)
        {
            Status = IPCStatus.Startup;
            // UseShellExecute is false so the executable is started directly, which lets it
            // inherit the pipe handles created in Start.
            _process = new Process
            {
                StartInfo =
                {
                    FileName = processPath,
                    CreateNoWindow = false,
                    UseShellExecute = false,
                }
            };
            ParameterContainer = parameterContainer;
            Info = info;
        }

        public Process ConnectedProcess => _process;

        public ParameterContainer ParameterContainer { get; }

        public AssistIOBridge.InfoContainer Info { get; }

        public static PipeServer Instance => _instance;

        /// <summary>
        /// Starts an IPC Pipeline server according to the specified process path.
        /// </summary>
        public static PipeServer Start(string processPath = "EVBEDOR.ReportProcessor.exe", MessageReceivedDelegate messageReceived = null, ParameterContainer parameterContainer = null, AssistIOBridge.InfoContainer info = null)
        {
            // The caller's handler is attached before any message can arrive.
            var server = new PipeServer(processPath, parameterContainer, info);
            if (messageReceived != null)
                server.MessageReceived += messageReceived;
            
            // Must come before the next line, because Pipe is null until the private Start creates
            // it and launches the child.
            server.Start();
            server.Pipe.MessageReceived += server.Pipe_MessageReceived;
            // The internal handler is attached before listening starts, so no reply from the child
            // is missed.
            server.Pipe.StartListening();
            server.Status = IPCStatus.Server_PingingClient;
            // The server stays in Server_PingingClient until the child's Startup_Reply moves it to
            // Server_ReadyToSendInfo.
            server.Pipe.SendMessage(IPCCommand.Startup_Ping);
            // Replaces any earlier instance without disposing it.
            _instance = server;
            return server;
        }

        private void Start()
        {
            // Both pipes are inheritable so the child can open them from the handle strings on its
            // command line.
            var pipeServerIn = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable);
            var pipeServerOut = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable);
            Process currentProcess = Process.GetCurrentProcess();
            // Without a given container, a new one carries the handles, while the
            // ParameterContainer property stays null.
            var param = ParameterContainer ?? new ParameterContainer();
            // The handles cross over: the server's reading pipe is stored as R_ServerHandleOut and
            // its writing pipe as R_ServerHandleIn, so what the child writes arrives in
            // pipeServerIn.
            param.R_ServerHandleOut = pipeServerIn.GetClientHandleAsString();
            param.R_ServerHandleIn = pipeServerOut.GetClientHandleAsString();
            param.R_ProcessName = currentProcess?.ProcessName;
            param.R_ProcessID = currentProcess?.Id;
            // The whole container, handles included, is passed as one quoted container: argument.
            _process.StartInfo.Arguments = $"container:\"{ParameterContainer.ToArgumentString(param)}\"";
            Pipe = new PipelineStream<AnonymousPipeServerStream>(pipeServerIn, pipeServerOut);

            _process.Start();
            // Runs only after the child has started and inherited the handles, leaving the client
            // ends to the child.
            pipeServerIn.DisposeLocalCopyOfClientHandle();
            pipeServerOut.DisposeLocalCopyOfClientHandle();
        }
        
        public static void CancelCurrentReportProcess()
        {
            try
            {
                // Does nothing when no server was started or the child has already exited.
                if (_instance?._process != null && !_instance._process.HasExited)
                {
                    _instance._process.Kill();
                }
            }
            catch (Exception ex)
            {
                // Any failure, for example the child exiting between the check and Kill, is logged
                // instead of thrown.
                Logger.Exception(ex, LogMessage.REPORT_CancelFailed);
            }
        }
        
        public void SendInfo()
        {
            using (var info = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                // The resulting bytes become the SendInfo payload, and the frame header carries
                // their length.
                formatter.Serialize(info, Info);
                var bytes = info.ToArray();
                AssistIOBridge.WriteConsoleLog(PipeClient.DEBUG_LOGLEVEL, $"\t\tSize: {bytes.Length}");
                Pipe.SendMessage(new DataPacket(IPCCommand.SendInfo, bytes));
            }
        }

        public async void SendConfig(Library.AssistConfig config)
        {
            using (var configStream = new MemoryStream())
            {
                // SaveConfig writes the config into configStream and reports success; only then
                // are its bytes sent as the SendConfig payload.
                if (await Library.AssistConfig.SaveConfig(config, configStream))
                {
                    var bytes = configStream.ToArray();
                    AssistIOBridge.WriteConsoleLog(PipeClient.DEBUG_LOGLEVEL, $"\t\tSize: {bytes.Length}");
                    Pipe.SendMessage(new DataPacket(IPCCommand.SendConfig, bytes));
                }
                else
                {
                    // Handled like the client's SendConfig_Error, which ends the report process.
                    MessageReceived?.Invoke(this, new DataPacket(IPCCommand.SendConfig_Error));
                }
            }
        }


        private void Pipe_MessageReceived(object sender, DataPacket data)
        {
            // Runs on a worker task thread. Only these three commands change Status, and every
            // packet, listed or not, is then passed to MessageReceived.
            switch (data.Command)
            {
                case IPCCommand.Startup_Reply:
                    Console.WriteLine("IPC Server: Startup Complete");
                    Logger.Write(LogLevel.Trace, LogMessage.REPORTPROCESSOR_ServerStartupComplete);
                    this.Status = IPCStatus.Server_ReadyToSendInfo;
                    break;
                case IPCCommand.SendInfo_Success:
                    this.Status = IPCStatus.Server_ReadyToSendReport;
                    break;
                case IPCCommand.SendConfig_Success:
                    this.Status = IPCStatus.Server_Waiting;
                    break;
            }
            MessageReceived?.Invoke(this, data);
        }

        public override void Dispose()
        {
            if (this.Pipe != null)
            {
                this.Pipe.Close();
                this.Pipe.Dispose();
                this.Pipe = null;
            }
            // Disposing releases the Process object only; it does not end a child that is still
            // running.
            if (this._process != null)
            {
                this._process.Dispose();
                this._process = null;
            }
            // Clears Instance, so CancelCurrentReportProcess does nothing after this.
            _instance = null;
        }
    }
}
