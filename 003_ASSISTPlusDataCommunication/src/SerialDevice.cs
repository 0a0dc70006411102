using ASSIST_Plus.Data.Communication.CustomCommands;
using ASSIST_Plus.Logging;
using SerialInterface;
using SerialInterface.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ASSIST_Plus.Data.Communication
{
    /// <summary>
    /// A pipette on one port. It sends one command at a time through the port's SerialInterface,
    /// keeps what the answers tell (device info, stored programs) and passes answers and errors on
    /// as events.
    /// </summary>
    public class SerialDevice : IDisposable
    {
        /// <summary>
        /// Error key WriteFile returns when the file could not be stored.
        /// </summary>
        private const string ERROR_WRITING_FILE = "Download_ErrorWritingFile";

        //objects
        private SerialInterface.SerialInterface _serialInterface;
        private Command _pendingCommand;
        private TaskCompletionSource<string> _writeResult;
        private bool _sleepRequested;
        private bool _compatibilityChecked;
        private readonly Events.OnAnswerReceivedPreview _onAnswerPreview;
        private readonly Events.OnErrorDetectedPreview _onErrorPreview;

        //objects - lock
        private readonly object _lock = new object();

        /// <summary>
        /// Creates the device; the port is opened by <see cref="OpenConnection"/>. A port without
        /// a name (the placeholder of an empty device list) never opens.
        /// </summary>
        public SerialDevice(Port port, Events.OnAnswerReceived onAnswer, Events.OnErrorDetected onError,
                            Events.OnAnswerReceivedPreview onAnswerPreview, Events.OnErrorDetectedPreview onErrorPreview)
        {
            Port = port;
            OnAnswer += onAnswer;
            OnError += onError;
            _onAnswerPreview = onAnswerPreview;
            _onErrorPreview = onErrorPreview;
        }

        //events - raise
        public event Events.OnAnswerReceived OnAnswer;
        public event Events.OnErrorDetected OnError;
        /// <summary>
        /// Raised on a pool thread when a command has ended, so a handler may send the next one.
        /// </summary>
        public event EventHandler NoLongerBusy;

        //properties
        public Port Port { get; private set; }
        /// <summary>
        /// The long port name, e.g. "COM5 (USB)"
        /// </summary>
        public string Portname => Port?.LongPortName;
        public ConnectionState ConnectionState { get; private set; } = ConnectionState.NotConnected;
        /// <summary>
        /// A command is sent and not yet answered
        /// </summary>
        public bool IsBusy { get; private set; }
        public bool LoadedInfo { get; private set; }
        public bool LoadedProgramList { get; private set; }
        /// <summary>
        /// Model byte of the device info (a pipette number), 0 until read
        /// </summary>
        public int ModelNumber { get; private set; }
        public bool DeviceIsCompatible { get; private set; }
        /// <summary>
        /// The programs of the last program list; a program read from the device holds its data
        /// and header.
        /// </summary>
        public ObservableCollection<ProgramFile> StoredPrograms { get; } = new ObservableCollection<ProgramFile>();

        /// <summary>
        /// State of an open connection without a command
        /// </summary>
        private ConnectionState IdleState => _compatibilityChecked && !DeviceIsCompatible ? ConnectionState.DeviceIncompatible : ConnectionState.Connected;

        //methods
        /// <summary>
        /// Opens the port of the device
        /// </summary>
        /// <returns>true if the port is open</returns>
        public bool OpenConnection()
        {
            if (string.IsNullOrWhiteSpace(Port?.PortName))
                return false;

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_OpeningConnection, formatParameter: Portname);
            // The manager keeps one interface per port and attaches the callbacks to it.
            var serialInterface = SerialPortManager.GetInstance().GetSerialInterface(Port.PortName, SerialInterface_ReceivedAnswer, SerialInterface_DetectedError);
            bool isOpen = serialInterface != null && serialInterface.OpenPort();

            // The interface is called outside the lock: it calls back into this device while
            // holding its own lock.
            lock (_lock)
            {
                _serialInterface = serialInterface;
                _sleepRequested = false;
                if (!isOpen)
                    ConnectionState = ConnectionState.NotConnected;
                else if (!IsBusy && (ConnectionState < ConnectionState.Connecting || ConnectionState == ConnectionState.Error))
                    ConnectionState = ConnectionState.Connecting;
            }
            if (isOpen)
            {
                Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ConnectionOpen, formatParameter: Portname);
                return true;
            }
            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ConnectionCouldNotBeOpened, formatParameter: Portname);
            return false;
        }

        /// <summary>
        /// Asks the device for its info (model, serial number...)
        /// </summary>
        /// <returns>true if the request was sent</returns>
        public bool RequestDeviceInfo()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_RequestingInfo, formatParameter: Portname);
            // a device whose info is known is only checked again: busy, not connecting
            return Send(new Command_GetInfoExtended(), LoadedInfo ? ConnectionState.Busy : ConnectionState.Connecting);
        }

        /// <summary>
        /// Asks the device for its stored programs
        /// </summary>
        /// <returns>true if the request was sent</returns>
        public bool RequestProgramList()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_RequestProgramList, formatParameter: Portname);
            return Send(new Command_Fileaccess_ListCustomAssistPlus(), ConnectionState.Busy);
        }

        /// <summary>
        /// Reads a stored program; its answer loads the data and header of the program in
        /// <see cref="StoredPrograms"/>.
        /// </summary>
        /// <param name="name">file name from the program list</param>
        /// <returns>true if the request was sent</returns>
        public bool ReadFile(string name)
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ReadingFile, formatParameter: new[] { Portname, name });
            return Send(new Command_Readfile(name), ConnectionState.Busy);
        }

        /// <summary>
        /// Reads a stored program to synchronize the open program with it; the state stays
        /// Synchronizing until the answer has been handled.
        /// </summary>
        /// <returns>true if the request was sent</returns>
        public bool SynchronizeFile(ProgramFile program)
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_SynchronizingFile, formatParameter: program.MetaData.name);
            return Send(new Command_Readfile(program.MetaData.name), ConnectionState.Synchronizing);
        }

        /// <summary>
        /// Stores a program on the device
        /// </summary>
        /// <param name="name">file name on the device</param>
        /// <param name="data">the program file</param>
        /// <returns>empty when stored, else the key of the error text</returns>
        public Task<string> WriteFile(string name, byte[] data)
        {
            var result = new TaskCompletionSource<string>();
            Logger.Write(LogLevel.Info, LogMessage.COMMUNICATION_SendingFile, formatParameter: new[] { name, Portname, data.Length.ToString() });
            if (!Send(new Command_Fileaccess_Write(name, data), ConnectionState.Writing, result))
            {
                Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_SendingFilePortClosed, formatParameter: new[] { name, Portname });
                result.TrySetResult(ERROR_WRITING_FILE);
            }
            return result.Task;
        }

        /// <summary>
        /// The device is compatible when its model is the pipette of the program. The program
        /// version is not compared: the device info carries no firmware version.
        /// </summary>
        /// <param name="pipetteId">pipette number of the program (0 = none)</param>
        /// <param name="version">version of the program</param>
        public void CheckCompatibility(int pipetteId, Version version)
        {
            lock (_lock)
            {
                _compatibilityChecked = true;
                DeviceIsCompatible = ModelNumber != 0 && ModelNumber == pipetteId;
                if (ConnectionState == ConnectionState.Connected || ConnectionState == ConnectionState.DeviceIncompatible)
                    ConnectionState = IdleState;
            }
            if (!DeviceIsCompatible)
                Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_DeviceIncompatible, formatParameter: new[] { Portname, nameof(CheckCompatibility) });
        }

        /// <summary>
        /// Closes the port; a running command is finished first.
        /// </summary>
        public void PutConnectionToSleep()
        {
            lock (_lock)
            {
                if (IsBusy)
                {
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_GoingToSleep, formatParameter: new[] { Portname, _pendingCommand?.Typ.ToString() ?? "" });
                    _sleepRequested = true;
                    ConnectionState = ConnectionState.GoingToSleep;
                    return;
                }
                ConnectionState = ConnectionState.NotConnected;
            }
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_DeviceGoingToSleep, formatParameter: Portname ?? "");
            _serialInterface?.ClosePort();
        }

        /// <summary>
        /// Takes the device out of use (lost or ignored port): closes the port and forgets what
        /// was read, so it is no longer listed as available.
        /// </summary>
        public void RetireDevice()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_RetirePort, formatParameter: Portname ?? "");
            TaskCompletionSource<string> writeResult;
            lock (_lock)
            {
                writeResult = _writeResult;
                _writeResult = null;
                _pendingCommand = null;
                IsBusy = false;
                LoadedInfo = false;
                LoadedProgramList = false;
                _sleepRequested = false;
                ConnectionState = ConnectionState.NotConnected;
            }
            _serialInterface?.ClosePort();
            writeResult?.TrySetResult(ERROR_WRITING_FILE);
        }

        public void Dispose()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_DisposingPort, formatParameter: Portname ?? "");
            RetireDevice();
            _serialInterface = null;
        }

        //methods - private
        /// <summary>
        /// Sends a command if the port is open and no other command is running
        /// </summary>
        /// <param name="writeResult">completed when a write command ends</param>
        private bool Send(Command command, ConnectionState state, TaskCompletionSource<string> writeResult = null)
        {
            lock (_lock)
            {
                if (_serialInterface == null || !_serialInterface.SerialPortIsOpen)
                {
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_PortClosed, formatParameter: new[] { Portname ?? "", command.Typ.ToString() });
                    return false;
                }
                if (IsBusy)
                {
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_IsBusy, formatParameter: new[] { Portname, command.Typ.ToString() });
                    return false;
                }
                IsBusy = true;
                _pendingCommand = command;
                _writeResult = writeResult;
                ConnectionState = state;
            }
            _serialInterface.SendRequest(command);
            return true;
        }

        /// <summary>
        /// Ends the running command: the state goes back to the idle state (or Error), and a
        /// requested sleep closes the port.
        /// </summary>
        private void EndCommand(bool failed)
        {
            bool sleep;
            lock (_lock)
            {
                sleep = _sleepRequested;
                _sleepRequested = false;
                _pendingCommand = null;
                _writeResult = null;
                IsBusy = false;
                ConnectionState = sleep ? ConnectionState.NotConnected : failed ? ConnectionState.Error : IdleState;
            }
            // off the thread of the answer, which the port must not be closed from
            Task.Run(() =>
            {
                if (sleep)
                    _serialInterface?.ClosePort();
                NoLongerBusy?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Adds and removes programs so that the list holds the files of the answer; programs
        /// already listed (same name and size) are kept with what was read of them.
        /// </summary>
        private void UpdateStoredPrograms(Command_Fileaccess_ListCustomAssistPlus command)
        {
            var manager = CommunicationManager.Instance;
            var received = command.Files.Select(f => new ProgramFile(f)).ToList();
            foreach (var program in StoredPrograms.Where(p => !received.Contains(p)).ToList())
            {
                if (manager.ActionsInitialized)
                    manager.ListAction_Remove(StoredPrograms, program);
                else
                    StoredPrograms.Remove(program);
            }
            foreach (var program in received.Where(p => !StoredPrograms.Contains(p)))
            {
                if (manager.ActionsInitialized)
                    manager.ListAction_Add(StoredPrograms, program);
                else
                    StoredPrograms.Add(program);
            }
        }

        //methods - serial interface callbacks
        private void SerialInterface_ReceivedAnswer(object sender, Command cmd)
        {
            // The interface of a port may carry the callbacks of an earlier device: answers to
            // commands this device did not send are not its own.
            if (cmd == null || cmd != _pendingCommand)
                return;

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_AnswerReceived, formatParameter: new[] { Portname, cmd.Typ.ToString() });
            switch (cmd)
            {
                case Command_GetInfoExtended info:
                    ModelNumber = info.ModelNr;
                    LoadedInfo = true;
                    // connected before the events: the refresh they start lists only connected devices
                    lock (_lock)
                    {
                        if (!_sleepRequested)
                            ConnectionState = IdleState;
                    }
                    break;
                case Command_Fileaccess_ListCustomAssistPlus list:
                    UpdateStoredPrograms(list);
                    LoadedProgramList = true;
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ReceivedProgramList, formatParameter: list.Files.Count.ToString());
                    break;
                case Command_Readfile read:
                    try
                    {
                        StoredPrograms.FirstOrDefault(p => p.MetaData?.name == read.Filename)?.LoadHeaderData(read.Data);
                    }
                    catch (Exception ex)
                    {
                        // shorter than a header
                        Logger.Exception(ex, LogMessage.COMMUNICATION_ErrorReadingHeader);
                        SerialInterface_DetectedError(sender, cmd, ErrorCode.Messageerror);
                        return;
                    }
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ReadingFileSuccess, formatParameter: read.Filename);
                    break;
                case Command_Fileaccess_Write _:
                    _writeResult?.TrySetResult(string.Empty);
                    break;
            }

            _onAnswerPreview?.Invoke(this, new Events.OnAnswerReceivedPreviewEventArgs(cmd, Portname, false));
            OnAnswer?.Invoke(this, new Events.OnAnswerReceivedEventArgs(cmd, Portname, false));
            EndCommand(false);
        }

        private void SerialInterface_DetectedError(object sender, Command cmd, ErrorCode code)
        {
            if (cmd == null || cmd != _pendingCommand)
                return;

            var args = new Events.OnErrorDetectedEventArgs(code, Port, cmd, false);
            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ErrorReceived, formatParameter: new[] { args.Message, code.ToString(), cmd.Typ.ToString() });
            _writeResult?.TrySetResult(ERROR_WRITING_FILE);

            _onErrorPreview?.Invoke(this, new Events.OnErrorDetectedPreviewEventArgs(code, Portname, false));
            OnError?.Invoke(this, args);
            EndCommand(true);
        }
    }
}
