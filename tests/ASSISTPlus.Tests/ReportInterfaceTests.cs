/*
 * Exercises the link between the program and its report process, and the report it renders.
 * DataPacket frames travel through PipelineStream over a pair of anonymous pipes.
 * ParameterContainer makes a round trip through a command-line argument. MainReport is rendered to
 * PDF, and its page text is read back. PipePair opens both pipe ends inside one process, so a test
 * writes on one end and reads on the other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ASSIST_Plus.Converter.Writer;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.DataObjects;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Report.Interfaces;
using ASSIST_Plus.Report.Layout;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.ReportInterface.Pipeline;
using PdfSharp.Pdf.IO;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class ReportInterfaceTests
    {
        // the two pipes of program and report process, as PipeServer and PipeClient open them
        private sealed class PipePair : IDisposable
        {
            /// <summary>
            /// Each direction needs its own pipe. The server reads serverIn, whose client handle
            /// becomes the client's Out stream. It writes serverOut, whose client handle becomes
            /// the client's In stream.
            /// </summary>
            public PipePair()
            {
                var serverIn = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable);
                var serverOut = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable);
                Client = new PipelineStream<AnonymousPipeClientStream>(
                    new AnonymousPipeClientStream(PipeDirection.In, serverOut.GetClientHandleAsString()),
                    new AnonymousPipeClientStream(PipeDirection.Out, serverIn.GetClientHandleAsString()));
                Server = new PipelineStream<AnonymousPipeServerStream>(serverIn, serverOut);
            }

            public PipelineStream<AnonymousPipeServerStream> Server { get; }

            public PipelineStream<AnonymousPipeClientStream> Client { get; }

            public void Dispose()
            {
                Server.Dispose();
                Client.Dispose();
            }
        }

        [Fact]
        public void PipelineStream_MessageAndLargePayloadArriveWhole()
        {
            using (var pipes = new PipePair())
            {
                // Lets the test thread block in Take until MessageReceived has delivered each
                // packet.
                var received = new BlockingCollection<DataPacket>();
                pipes.Client.MessageReceived += (sender, data) => received.Add(data);
                pipes.Client.StartListening();

                // far more than the pipe holds, so it arrives in parts. The frame is written as
                // SendMessage writes it, but in writes of at most PIPE_BUF (4096) bytes: Mono
                // writes a larger one again from its start when a signal (the GC's) cuts it short.
                var payload = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 + 1)).ToArray();
                // Start byte 10, the command, the length as a big-endian Int32, the payload, then
                // end byte 11.
                var frame = new byte[] { 10, (byte)IPCCommand.SendConfig }.Concat(EndianBitConverter.Big.GetBytes(payload.Length))
                    .Concat(payload).Concat(new byte[] { 11 }).ToArray();
                var sending = Task.Run(() =>
                {
                    // The ping goes out whole through SendMessage, ahead of the large frame on the
                    // same pipe.
                    pipes.Server.SendMessage(IPCCommand.Startup_Ping);
                    for (int offset = 0; offset < frame.Length; offset += 4096)
                        pipes.Server.PipeOut.Write(frame, offset, Math.Min(4096, frame.Length - offset));
                });

                // Blocks until both packets have arrived. Their order is not asserted; each one is
                // picked out by command with Single.
                var packets = new[] { received.Take(), received.Take() };
                // Confirms the writer task finished within 5 seconds.
                Assert.True(sending.Wait(5000));
                var ping = packets.Single(p => p.Command == IPCCommand.Startup_Ping);
                // A command-only packet arrives with Length 0.
                Assert.Equal(0, ping.Length);
                Assert.Equal(payload, packets.Single(p => p.Command == IPCCommand.SendConfig).Data);
            }
        }

        [Fact]
        public void PipelineStream_FrameWithBadLengthIsSkipped()
        {
            using (var pipes = new PipePair())
            {
                // Length bytes FF FF FF FE read big-endian give 0xFFFFFFFE, which is -2 signed or
                // above 4 billion unsigned. Either way, no payload comes before end byte 11.
                pipes.Server.PipeOut.Write(new byte[] { 10, (byte)IPCCommand.SendInfo, 0xFF, 0xFF, 0xFF, 0xFE, 11 }, 0, 7);
                pipes.Server.SendMessage(new DataPacket(IPCCommand.GenerateReport_Error, new[] { (byte)ReportExitCode.Error_OpenFailed }));

                // The bad frame comes back as a packet with IPCCommand.None. The reader stays
                // aligned, so the next call gets the following whole frame.
                Assert.Equal(IPCCommand.None, pipes.Client.ReceiveReply().Command);
                var next = pipes.Client.ReceiveReply();
                Assert.Equal(IPCCommand.GenerateReport_Error, next.Command);
                // The error packet's first data byte is the exit code, and Error_OpenFailed must
                // count as an error.
                Assert.True(ReportExitCodeEvaluator.IsError((ReportExitCode)next.Data[0]));
            }
        }

        [Fact]
        public void DataPacket_CommandOnlyArrivesEmpty()
        {
            using (var pipes = new PipePair())
            {
                // Client to server, the opposite direction from the other tests.
                pipes.Client.SendMessage(new DataPacket(IPCCommand.SendInfo_Success));
                var packet = pipes.Server.ReceiveReply();
                Assert.Equal(IPCCommand.SendInfo_Success, packet.Command);
                // Data must be empty, not null; Assert.Empty throws on null.
                Assert.Empty(packet.Data);

                // nothing but a stray byte arrives in time: the worker's "nothing received"
                pipes.Server.Timeout = 100;
                // A byte other than the start byte 10, then the client closes, so no complete
                // frame can arrive.
                pipes.Client.PipeOut.WriteByte(0x42);
                pipes.Client.Close();
                // Runs on a task so a hang fails the Wait below instead of blocking the test. With
                // the 100 ms timeout, the reply must equal DataPacket.Empty.
                var reply = Task.Run(() => pipes.Server.ReceiveReply());
                Assert.True(reply.Wait(5000));
                Assert.Equal(DataPacket.Empty.Command, reply.Result.Command);
            }
        }

        [Fact]
        public void ParameterContainer_ArgumentReadAsTheReportProcessReadsIt()
        {
            var sent = new ParameterContainer
            {
                DebugMode = ReportDebugMode.Advanced_Set,
                R_ServerHandleOut = "1208",
                R_ServerHandleIn = "1212",
                R_ProcessName = "ASSISTPlus",
                R_ProcessID = 4711,
            };
            // PipeServer passes container:"…"; the command line hands it over without the quotes
            var argument = "container:" + ParameterContainer.ToArgumentString(sent);

            // Splits at the first colon only, so the container string after it may hold colons.
            var index = argument.IndexOf(":");
            Assert.Equal("container", argument.Substring(0, index));
            var read = ParameterContainer.FromArgumentString(argument.Substring(index + 1));

            Assert.Equal(ReportDebugMode.Advanced_Set, read.DebugMode);
            // C_DebugLogLevel is never set directly: Advanced_Set must yield Trace, while a
            // default container yields Info.
            Assert.Equal(LogLevel.Trace, read.C_DebugLogLevel);
            Assert.Equal("1208", read.R_ServerHandleOut);
            Assert.Equal("1212", read.R_ServerHandleIn);
            Assert.Equal("ASSISTPlus", read.R_ProcessName);
            Assert.Equal(4711, read.R_ProcessID);

            // without a parent process id the report process does not watch its parent
            var withoutParent = ParameterContainer.FromArgumentString(ParameterContainer.ToArgumentString(new ParameterContainer()));
            // The null R_ProcessID survives the round trip rather than turning into 0.
            Assert.Null(withoutParent.R_ProcessID);
            Assert.Equal(LogLevel.Info, withoutParent.C_DebugLogLevel);
        }

        [Fact]
        public void MainReport_RendersAPdfWhosePagesHoldTheStepNames()
        {
            // Every localized lookup returns "text " plus its key, a fixed result for any culture.
            Library.GetLocalizedString = key => "text " + key;
            // The image callback answers every labware and step with null instead of image bytes.
            var report = new MainReport(new AssistConfig(), (labware, step, width, height) => Task.FromResult<byte[]>(null));
            report.ReportParameters["titelParam"].Value = "Plate Report";
            report.ReportParameters["stepLableParam"].Value = "Step";
            ((IMainReport)report).MethodTable.DataSource = new[] { "Add buffer", "Wait a while", "Remind the user" }
                .Select((name, i) => new StepObject { Name = name, Counter = i + 1, Step = Step.CreateStep(i == 1 ? StepTypes.Delay : StepTypes.Message) }).ToList();

            // Renders in process; the null is the device info, and DocumentBytes holds the PDF.
            var pdf = new ReportProcessor().RenderReport("PDF", new InstanceReportSource { ReportDocument = report }, null).DocumentBytes;

            var pages = PageTexts(pdf).ToList();
            // The title must be on every page, while each step line only has to appear on some
            // page. A step line joins stepLableParam, Counter and Name, e.g. Counter 2 gives "Step
            // 2: Wait a while".
            Assert.All(pages, page => Assert.Contains("Plate Report", page));
            foreach (var step in new[] { "Step 1: Add buffer", "Step 2: Wait a while", "Step 3: Remind the user" })
                Assert.Contains(pages, page => page.Contains(step));
        }

        // the text each page shows, its glyphs read back through the ToUnicode map of their font
        private static IEnumerable<string> PageTexts(byte[] pdf)
        {
            // Opened for import with PdfSharp. Each page's content stream is decoded as ASCII,
            // which is enough for the operators and hex strings matched below.
            foreach (var page in PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import).Pages)
            {
                var fonts = page.Resources.Elements.GetDictionary("/Font");
                var glyphs = new Dictionary<string, char>();
                var text = new StringBuilder();
                var content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
                // Matches, in content order, a Tf font switch naming a font resource or a Tj hex
                // string of glyphs. Each Tf replaces the glyph map, so every Tj is decoded with
                // the font active at that point.
                foreach (Match op in Regex.Matches(content, @"(/\S+) \S+ Tf|<(\w*)> Tj"))
                {
                    if (op.Groups[1].Success)
                        glyphs = Regex.Matches(Encoding.ASCII.GetString(fonts.Elements.GetDictionary(op.Groups[1].Value).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue), @"<(\w{4})><\w{4}><(\w{4})>")
                            .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => (char)Convert.ToInt32(m.Groups[2].Value, 16));
                    else
                        text.Append(Enumerable.Range(0, op.Groups[2].Length / 4).Select(i => glyphs[op.Groups[2].Value.Substring(i * 4, 4)]).ToArray()).Append('\n');
                }
                // One string per page, in page order.
                yield return text.ToString();
            }
        }
    }
}
