/*
 * Frames IPC packets over a pair of one-way pipes and reads them back on a background loop.
 * SendMessage writes a start token, the command byte, a four-byte big-endian length, the payload
 * and an end token. ReceiveReply reads that frame part by part and returns DataPacket.Empty if any
 * part is missing, late or malformed. After StartListening, PipelineWorker calls ReceiveReply
 * repeatedly and raises MessageReceived for every packet whose command is not None.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Converter.Writer;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.ReportInterface.Pipeline
{
    public class PipelineStream<T>
            : IDisposable where T : PipeStream
        {
            /// <summary>
            /// Applies to each ReadBuffer call on its own, and during a payload read the wait
            /// restarts after every chunk, so a whole frame can take longer than this value.
            /// </summary>
            public int Timeout { get; set; } = 1000; // how many ms to wait for a response
            
            
            public event MessageReceivedDelegate MessageReceived;
            
            public PipelineTypes PipelineType { get; }
            
            

            private EndianBitConverter _converter;
            private Stopwatch _stopwatch;
            
            
            public T PipeIn { get; }
            
            public T PipeOut { get; }
            
            private PipelineWorker _worker;

            public PipelineStream(T streamIn, T streamOut)
            {
                PipeIn = streamIn;
                PipeOut = streamOut;
                // Chosen from T alone: AnonymousPipeServerStream gives Server, and any other pipe
                // stream gives Client.
                PipelineType = typeof(T) == typeof(AnonymousPipeServerStream) ? PipelineTypes.Server : PipelineTypes.Client;
                // Big-endian, so a length of 300 goes out as bytes 0, 0, 1, 44, and both ends must
                // use the same order to read it back.
                _converter = EndianBitConverter.Big;
                _stopwatch = new Stopwatch();
                // The worker hands each non-empty packet to this lambda, which raises
                // MessageReceived with this stream as the sender.
                _worker = new PipelineWorker(ReceiveReply, data => { MessageReceived?.Invoke(this, data); });
            }
    
            public void StartListening()
            {
                // The worker's task is created once, and a Task can only be started once, so a
                // second StartListening call throws InvalidOperationException, even after
                // StopListening.
                _worker.Start();
            }

            public void StopListening()
            {
                // Only clears the running flag; the loop ends after its current read and the delay
                // that follows it.
                _worker.Stop();
            }

            public void SendMessage(IPCCommand command)
            {
                // Example: SendMessage(IPCCommand.Shutdown) writes seven bytes, 10, 14, 0, 0, 0,
                // 0, 11, and the zero length tells ReceiveReply to read no payload.
                Send(IPCCommand.Message_StartToken);
                Send(command);
                Send(_converter.GetBytes(0));
                Send(IPCCommand.Message_EndToken);
            }

            public void SendMessage(DataPacket data)
            {
                Send(IPCCommand.Message_StartToken);
                Send(data.Command);
                // Example: a SendConfig packet with a three-byte payload goes out as 10, 110, 0,
                // 0, 0, 3, then the three bytes, then 11.
                var bytes = _converter.GetBytes(data.Length);
                Send(bytes);
                Send(data.Data);
                Send(IPCCommand.Message_EndToken);
            }

            public DataPacket ReceiveReply()
            {
                // Returned when any step fails. Its None command makes the worker drop it, so a
                // broken frame is skipped and the next call looks for a new start token.
                var data = DataPacket.Empty;
                //wait for start signal
                var startToken = ReadBuffer(1, new byte[] {10}, 10); //Message_StartToken
                if (startToken != null)
                {
                    if (startToken[0] == (int) IPCCommand.Message_StartToken)
                    {
                        //wait for command signal
                        var cmdBuffer = ReadBuffer(1);
                        if (cmdBuffer != null)
                        {
                            // The byte is cast without checking that it names a defined
                            // IPCCommand.
                            var command = (IPCCommand) cmdBuffer[0];
                            //wait for data length
                            var lengthBuffer = ReadBuffer(4); //presuming an int
                            if (lengthBuffer != null)
                            {
                                // Read as a signed big-endian int, the order SendMessage writes it
                                // in.
                                var length = _converter.ToInt32(lengthBuffer, 0);
                                //wait for data specified by data length; a negative length is a broken frame
                                var buffer = length == 0 ? new byte[0] : length > 0 ? ReadBuffer(length) : null;
                                if (buffer != null)
                                {
                                    //wait for the end signal
                                    var endToken = ReadBuffer(1, new byte[] {11}, 10); //Message_EndToken
                                    if (endToken != null)
                                    {
                                        return new DataPacket(command, buffer);
                                    }
                                }
                            }
                        }
                    }
                }

                return data;
            }

            public void Close()
            {
                if (_worker.IsRunning)
                {
                    _worker.Stop();
                }

                if (PipeOut.IsConnected)
                {
                    PipeOut.Close();
                }

                if (PipeIn.IsConnected)
                {
                    PipeIn.Close();
                }
            }

        /// <summary>
        /// One byte is enough because every IPCCommand value is at most 121.
        /// </summary>
        private void Send(IPCCommand command) => Send((byte) command);

            private void Send(byte b)
            {
                PipeOut.WriteByte(b);
            }

            private void Send(byte[] buffer)
            {
                PipeOut.Write(buffer, 0, buffer.Length);
            }

            /// <summary>
            /// Reads exactly length bytes. A pipe hands a large payload over in several parts, so
            /// it reads on until all have arrived; the Timeout ms wait starts again with each part.
            /// </summary>
            private byte[] ReadBuffer(int length)
            {
                var bytes = new byte[length];
                int read = 0;
                _stopwatch.Reset();
                _stopwatch.Start();
                // Null means not all bytes arrived in time, or the pipe is closed or broken.
                try
                {
                    // Ends when all bytes are in or Timeout ms pass with no new byte. A Read
                    // returning 0, as on a closed pipe, does not restart the timer, so the loop
                    // stops after Timeout with a short count.
                    while (read < length && _stopwatch.ElapsedMilliseconds < Timeout)
                    {
                        // Reads into the unfilled tail, so chunks land in order. Example: for
                        // length 5000, chunks of 4096 and 904 bytes move read from 0 to 4096 to
                        // 5000.
                        var count = PipeIn.Read(bytes, read, length - read);
                        if (count != 0)
                        {
                            read += count;
                            _stopwatch.Restart();
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                _stopwatch.Stop();
                if (read == length)
                {
                    return bytes;
                }

                return null;
            }

            /// <summary>
            /// Waits for length bytes equal to expectedData and discards any read that does not
            /// match. Each mismatch restarts the Timeout wait while fewer than maxAttempts retries
            /// are used; after that, mismatches are still discarded but the clock keeps running.
            /// Both callers pass a one-byte token.
            /// </summary>
            private byte[] ReadBuffer(int length, byte[] expectedData, int maxAttempts = 10)
            {
            var retryAttempts = 0;
            var data = new byte[length];
            int read = 0;
                _stopwatch.Reset();
                _stopwatch.Start();
                try
                {
                    // A Read returning 0 leaves read at 0, so the loop continues until Timeout.
                    while (read == 0 && _stopwatch.ElapsedMilliseconds < Timeout)
                    {
                        read = PipeIn.Read(data, 0, length);
                        if (read != 0 && !data.SequenceEqual(expectedData))
                        {
                            // data is not correct type, lets try again
                            read = 0;
                            if (retryAttempts < maxAttempts)
                            {
                                _stopwatch.Restart();
                                retryAttempts++;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // pipe is broken here
                    // probably if the pipe closed.
                    return null;
                }

                _stopwatch.Stop();
                // read is non-zero only after a match, so data here always holds the expected
                // token.
                if (read != 0)
                    return data;

                return null;
            }

            public void Dispose()
            {
                // Both pipe ends are disposed whether or not they were still connected, and the
                // worker is then dropped for good.
                if (_worker.IsRunning)
                {
                    _worker.Stop();
                }

                if (PipeIn != null)
                {
                    if (PipeIn.IsConnected)
                    {
                        PipeIn.Close();
                    }

                    PipeIn.Dispose();
                }

                if (PipeOut != null)
                {
                    if (PipeOut.IsConnected)
                    {
                        PipeOut.Close();
                    }

                    PipeOut.Dispose();
                }
                if (_worker != null)
                {
                    _worker.Stop();
                    _worker = null;
                }
            }

            /// <summary>
            /// Set once in the constructor from T.
            /// </summary>
            public enum PipelineTypes
            {
                Server,
                Client,
            }

            /// <summary>
            /// Runs a polling loop on one Task. Each turn calls the work action and, if it returned
            /// a packet whose command is not None, raises the callback on a new Task, then waits
            /// Frequency ms.
            /// </summary>
            private class PipelineWorker
            {
                public delegate DataPacket WorkAction();
                
                /// <summary>
                /// Pause in ms between turns, shared by every worker because it is static.
                /// ReceiveReply can block for up to its timeouts, so a turn can last much longer
                /// than this.
                /// </summary>
                public static int Frequency = 200;
                
                
                public bool IsRunning { get; private set; }
                
                public bool IsReceiving { get; private set; }
                
                
                private WorkAction _workAction;

                private event Action<DataPacket> _messageReceived;

                private System.Threading.Tasks.Task _workerTask;
                
                public PipelineWorker(WorkAction receiveData, Action<DataPacket> messageReceived)
                {
                    _workAction = receiveData;
                    _messageReceived = messageReceived;
                    IsRunning = false;
                    // Created here but only run by Start. IsRunning is checked between turns, so
                    // after Stop one more read and delay may still finish.
                    _workerTask = new System.Threading.Tasks.Task(() =>
                    {
                        while (IsRunning)
                        {
                            Work();
                            System.Threading.Tasks.Task.Delay(Frequency).Wait();
                        }
                    });
                }

                public void Start()
                {
                    IsRunning = true;
                    _workerTask.Start();
                }

                public void Stop()
                {
                    IsRunning = false;
                }

                private void Work()
                {
                    if (!IsReceiving)
                    {
                        IsReceiving = true;
                        // A null action also yields Empty, which is then ignored.
                        var data = _workAction?.Invoke() ?? DataPacket.Empty;
                        if (data.Command != IPCCommand.None)
                        {
                            // The loop goes back to reading without waiting for this task, so a
                            // slow handler does not delay the next frame, and handlers for
                            // successive packets can run at the same time on different threads.
                            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                            {
                                _messageReceived?.Invoke(data);
                            });

                            task.Start();
                        }
                        IsReceiving = false;
                    }
                    
                }
            }
        }
}
