using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using System.Timers;
using System.Linq;

using SerialInterface.Commands;
using ASSIST_Plus.Logging;
using System.IO;
using System.Xml.Linq;

namespace SerialInterface
{
    /// <summary>
    /// basic class for serial communication
    /// </summary>
    public class SerialInterface : IDisposable
    {
        #region -- Private Member --

        //meassage handling and parsing class
        Commands.Command InWork;
        StdProtocol ProtocolObject;

        SerialPort SerialPort;
        readonly Queue<Command> CommandBuffer = new Queue<Command>();

        System.Timers.Timer TimeoutTimer;
        int additionalTime;
        readonly object m_lock = new object();
        #endregion

        #region -- Public events to pass receive a response --
        public event OnAnswerReceived ReceivedAnswer;
        public event OnErrorDetected DetectedError;
        #endregion

        #region -- Public Properties --
        public bool SerialPortIsOpen => SerialPort?.IsOpen ?? false;
        #endregion


        #region -- Constructor --
        /// <summary>
        /// Creats the serial communication (but won't open port)
        /// </summary>
        /// <param name="PortName">name/port of serial device</param>
        /// <param name="protocol">object for parsing protocol</param>
        /// <param name="AnswerCompleteCallFunction">callback on answer received</param>
        /// <param name="ErrorDetectedCallFunction">callback on error received</param>
        public SerialInterface(string PortName, StdProtocol protocol, OnAnswerReceived AnswerCompleteCallFunction, OnErrorDetected ErrorDetectedCallFunction)
        {
            // Callbacks are attached before anything else so errors raised later in construction
            // can already be reported.
            SetCallbacks(AnswerCompleteCallFunction, ErrorDetectedCallFunction);
            ProtocolObject = protocol;
            TimeoutTimer = new System.Timers.Timer();
            // The timer is created without an interval; StartTimer sets it per request before each
            // start.
            TimeoutTimer.Elapsed += delegate { OnTimeout(this); };

            // Must run before the first send, because additionalTime is added to every request
            // timeout.
            this.ReadAppSettings();

            //- Serial Port Settings: ------------------------------------------
            //Start-Bit: 1
            //Data-Bits: 8
            //Stop-Bits: 1
            //Parity: None
            //Baudrate: 115200
            //Flow control: none
            //-------------------------------------------------------------------
            if (SerialPort == null)
            {
                // The port is configured here but not opened; OpenPort must be called before Work
                // will send anything.
                SerialPort = new SerialPort(PortName)
                {
                    Parity = Parity.None,               // set parity
                    BaudRate = 115200,                  // set baud rate

                    DataBits = 8,                       // set data bits

                    StopBits = StopBits.One,            // set stop bits

                    Handshake = Handshake.None,         // set handshake

                    RtsEnable = false,                  // set RTS 
                    DtrEnable = false,                  // set DTR

                    WriteBufferSize = 131072,
                    ReadBufferSize = 131072,
                    WriteTimeout = 15000,                // set time out
                    ReadTimeout = 15000,                 // set time out
                };

                //Register Interrupt works if a new Data is in the serial Buffer
                SerialPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
            }
        }
        #endregion

        #region -- Private Methods --

        /// <summary>
        /// to call asynchron 
        /// </summary>
        private void StartWork()
        {
            //Asynchron call of method and ignore return value...
            Thread sendThread = new Thread(delegate () { try { Work(); } catch (Exception err) { Console.WriteLine("Error Send Command: " + err.Message); } });
            sendThread.Start();
        }

        /// <summary>
        /// main working function
        /// </summary>
        private void Work()
        {
            // Only one command is in flight at a time: a new one is dequeued only while InWork is
            // null.
            lock (m_lock)
            {
                if (InWork == null)//ask if the device is idle
                {
                    lock (CommandBuffer)
                    {
                        if (CommandBuffer.Count > 0)
                        {
                            //Get the oldess command out of the buffer
                            //and sends it to the device
                            InWork = CommandBuffer.Dequeue();
                        }
                    }
                }

                if (InWork != null)
                {
                    // A command is sent only while its state is Request and the port is open;
                    // otherwise it stays in InWork until a response, timeout or error clears it.
                    if (InWork.State == Commands.CommandState.Request && SerialPort.IsOpen)
                    {
                        var packet = InWork.GetMessageData();
                        var request = ProtocolObject.GetRequest(packet);
                        if (request != null)
                        {
                            // The timer starts before writing so a write that blocks up to
                            // WriteTimeout still counts against the response timeout. Example:
                            // packet timeout 5000 and additionalTime 300 gives 5300 ms.
                            StartTimer(packet.timeoutTime + additionalTime);
                            // Drops stale bytes so that the next parsed response belongs to this
                            // request.
                            SerialPort.DiscardInBuffer();
                            SerialPort.Write(request, 0, request.Length);
                            System.Threading.Thread.Sleep(20);
                        }
                        else
                        {
                            DetectedError?.Invoke("SerialInterface", InWork, ErrorCode.Messageerror);
                            InWork = null;
                        }

                    }
                    else if (InWork.State == Commands.CommandState.ErrorMessageData)
                    {
                        DetectedError?.Invoke("SerialInterface", InWork, ErrorCode.ParameterNotValid);
                        InWork = null;
                    }
                }
            }
            System.Console.WriteLine("WorkEnd");
        }

        private void StartTimer(int ms)
        {
            // Recreates the timer if Dispose has set it to null.
            if (TimeoutTimer == null)
            {
                TimeoutTimer = new System.Timers.Timer();
                TimeoutTimer.Elapsed += delegate { OnTimeout(this); };
            }
            // Stop then Start restarts the countdown from zero even if the timer was still
            // running.
            TimeoutTimer.Interval = ms;
            TimeoutTimer.Stop();
            TimeoutTimer.Start();
        }

        /// <summary>
        /// fires on timeout -> deletes the command which caused it
        /// </summary>
        /// <param name="sender"></param>
        private void OnTimeout(object sender)
        {
            lock (m_lock)
            {
                TimeoutTimer.Stop();
                // A timeout drops every queued command as well as the current one, and the error is
                // reported with the command that timed out.
                ClearSendBuffer();
                DetectedError?.Invoke("SerialInterface", InWork, ErrorCode.Timeout);
                InWork = null;
            }
        }

        /// <summary>
        /// interrupt method, fires automatilcy when data is received via serial port
        /// </summary>
        /// <param name="sender">parent object of the event</param>
        /// <param name="e">Event class with information about this event</param>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            StdProtocol.ResponseMessage resp = null;

            // Drains every available byte through the parser; the last completed response is
            // kept, even if more bytes follow it in the same event.
            while (SerialPort.IsOpen && SerialPort.BytesToRead > 0)
            {
                char ch = (char)SerialPort.ReadByte();
                resp = ProtocolObject.GetResponse(ch) ?? resp;
            }

            if (resp != null)
            {
                // Any complete response stops the timeout, even if no command is in work.
                TimeoutTimer.Stop();
                lock (m_lock)
                {
                    if (InWork != null)
                    {
                        // The 5000 passed here is only the response's timeout field; it is not used to
                        // restart the timer.
                        var response = new RequestResponsedata(resp.messageTyp, resp.data, 5000)
                        {
                            errorcode = resp.errorCode
                        };

                        InWork.DeserializeData(response);
                        // States other than Response, ErrorMessageData and ErrorUnknownDevice
                        // leave InWork set, so the next Work call may resend it if its state is
                        // Request.
                        if (InWork.State == Commands.CommandState.Response)
                        {
                            ReceivedAnswer?.Invoke("SerialInterface", InWork);
                            InWork = null;
                        }
                        else
                        {
                            if (InWork.State == Commands.CommandState.ErrorMessageData)
                            {
                                DetectedError?.Invoke("SerialInterface", InWork, ErrorCode.Messageerror);
                                InWork = null;
                            }
                            else if (InWork.State == CommandState.ErrorUnknownDevice)
                            {
                                // An unknown device is reported to callers as a timeout.
                                DetectedError?.Invoke("SerialInterface", InWork, ErrorCode.Timeout);
                                InWork = null;
                            }
                        }
                    }
                }
                // Work is started again after every complete response so the queue keeps draining.
                StartWork();//try to send another message
            }
        }

        private void ReadAppSettings()
        {
            try
            {
                if (File.Exists("custom.xml"))
                {
                    XDocument doc = XDocument.Load("custom.xml");
                    // Reads the first additionalTime element in custom.xml. A missing element
                    // throws and falls to the catch, and a missing file leaves the field at its
                    // default of zero.
                    if (!int.TryParse(doc.Descendants("additionalTime").FirstOrDefault().Value, out additionalTime))
                    {
                        additionalTime = 0;
                    }
                }
            }
            catch (Exception)
            {
                additionalTime = 0;
            }
        }



        #endregion

        #region -- Public Methods --

        /// <summary>
        /// appends passed Callback Functions between the Events
        /// </summary>
        /// <param name="AnswerCompleteCallFunction"></param>
        /// <param name="ErrorDetectedCallFunction"></param>
        public void SetCallbacks(OnAnswerReceived AnswerCompleteCallFunction, OnErrorDetected ErrorDetectedCallFunction)
        {
            // Adds each callback only if it is not already subscribed, so calling this again with
            // the same delegate does not produce duplicate events. A null argument is added as a
            // no-op.
            if (ReceivedAnswer?.GetInvocationList().Contains(AnswerCompleteCallFunction) != true)
                this.ReceivedAnswer += AnswerCompleteCallFunction;

            if (DetectedError?.GetInvocationList().Contains(ErrorDetectedCallFunction) != true)
                this.DetectedError += ErrorDetectedCallFunction;
        }

        /// <summary>
        /// open port for device
        /// </summary>
        /// <returns> if successful</returns>
        public bool OpenPort()
        {
            try
            {
                // Opening an already open port is skipped, so this method may be called
                // repeatedly.
                if (!SerialPort.IsOpen)
                {
                    Logger.Write(LogLevel.Debug, LogMessage.SERIALINTERFACE_OpenPort, formatParameter: SerialPort.PortName);
                    // now open serial port
                    lock (m_lock)
                    {
                        SerialPort.Open();
                    }
                }

                // Commands queued while the port was closed are sent once it opens.
                if (CommandBuffer.Count > 0)
                {
                    StartWork();
                }
            }
            catch (Exception)
            {
                // Any failure during open, including an open that throws, closes the port, and the
                // result is reported as false instead of an exception.
                ClosePort();
            }
            return SerialPort.IsOpen;
        }

        /// <summary>
        /// closes the serial port
        /// </summary>
        public void ClosePort()
        {
            lock (m_lock)
            {
                if (SerialPort.IsOpen)
                {
                    SerialPort.DiscardInBuffer();
                    SerialPort.DiscardOutBuffer();
                    SerialPort.Close();

                    // Waits briefly after closing before returning, giving the driver time to
                    // release the port before it can be reopened.
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// main function to communicate with devices
        /// </summary>
        /// <param name="request">command enum for requested action</param>
        public void SendRequest(Command request)
        {
            // Commands may be queued while the port is closed; Work leaves them waiting until
            // OpenPort starts it again.
            lock (CommandBuffer)
            {
                CommandBuffer.Enqueue(request);
            }
            StartWork();
        }

        /// <summary>
        /// delete all messages in the send buffer
        /// </summary>
        public void ClearSendBuffer()
        {
            lock (CommandBuffer)
            {
                CommandBuffer.Clear();
            }
        }

        #region -- IDisposable Implementation --
        /// <summary>
        /// implementation for IDisposable
        /// dispose managed ressources here
        /// </summary>
        public void Dispose()
        {
            Logger.Write(LogLevel.Debug, LogMessage.SERIALINTERFACE_DisposeInterface, formatParameter: SerialPort.PortName);
            // dispose timeout timer
            if (TimeoutTimer != null)
            {
                TimeoutTimer.Stop();
                // The timer is nulled so StartTimer would build a fresh one if work continued
                // after Dispose.
                TimeoutTimer.Dispose();
                TimeoutTimer = null;
            }

            // dispose serial port
            if (SerialPort != null)
            {
                ClosePort();
            }
        }
        #endregion //IDisposable implementation

        /// <summary>
        /// returns name of SerialInterface using Portname und current ConnectionStatus
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (SerialPort != null)
            {
                return $"{nameof(SerialInterface)} ({SerialPort?.PortName}/{(SerialPort?.IsOpen ?? false ? "Open" : "Closed")})";
            }
            return base.ToString();
        }
        #endregion

        /// <summary>
        /// data of a request or response message
        /// </summary>
        public class RequestResponsedata
        {
            public int messagetyp;
            public byte[] data;
            public int timeoutTime;
            public int errorcode;

            public RequestResponsedata(int messageTyp, byte[] databody, int timeout = 5000)
            {
                messagetyp = messageTyp;
                data = databody;
                timeoutTime = timeout;
            }
        }
    }
}
