using ASSIST_Plus.Logging;
using ASSIST_Plus.Resources.Language;
using SerialInterface;
using SerialInterface.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ASSIST_Plus.Data.Communication
{
    public class CommunicationManager
    {
        //objects
        private static CommunicationManager _instance;
        private static readonly SerialPortManager _serialPortManager = SerialPortManager.GetInstance();
        private const string SourceFilePath = @"D:\Agent\9\s\trunk-V1_0_2\ASSIST_Plus.Data\Communication\CommunicationManager.cs";

        //objects - store
        private System.Action<ObservableCollection<ProgramFile>, ProgramFile> _listAction_Add;
        private System.Action<ObservableCollection<ProgramFile>, ProgramFile> _listAction_Remove;
        private System.Action<ObservableCollection<ProgramFile>, int> _listAction_RemoveAt;
        private ConcurrentDictionary<Port, SerialDevice> _availableDevices = new ConcurrentDictionary<Port, SerialDevice>();

        //objects - lock
        private object _lock = new object();

        //properties
        /// <summary>
        /// A list of ignored portnames
        /// </summary>
        public List<string> IgnorePorts { get; private set; } = new List<string>();
        /// <summary>
        /// Indicates if the COM connections are put to sleep currently
        /// </summary>
        public bool IsSleepMode { get; private set; } = true;

        //singleton pattern - implementation
        private CommunicationManager()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_Initialized, ".ctor", SourceFilePath, 66);
        }

        //events - raise
        public event Events.OnAnswerReceived OnAnswerReceived;
        public event Events.OnAnswerReceivedPreview OnAnswerReceivedPreview;
        public event Events.OnConnectionRefresh OnConnectionRefresh;
        public event Events.OnErrorDetected OnErrorDetected;
        public event Events.OnErrorDetectedPreview OnErrorDetectedPreview;

        //properties
        public static CommunicationManager Instance => _instance ?? (_instance = new CommunicationManager());

        /// <summary>
        /// Are the actions set up?
        /// </summary>
        public bool ActionsInitialized => _listAction_Add != null &&
                                        _listAction_Remove != null &&
                                        _listAction_RemoveAt != null;

        /// <summary>
        /// A list of all available Serial devices
        /// </summary>
        public List<SerialDevice> AvailableSerialDevices
        {
            get
            {
                //create list, take only infos from devies already received their info
                List<SerialDevice> list = new List<SerialDevice>(_availableDevices.Where(device => device.Value.LoadedInfo)
                                            .Select(device => device.Value));
                //if list is empty, add an artificial device
                if (list.Count == 0)
                    list.Add(new SerialDevice(new Port() { PortName = string.Empty }, null, null, null, null));
                return list;
            }
        }

        /// <summary>
        /// Status variable indicating if a refresh is currently in process
        /// </summary>
        public bool IsRefreshing { get; private set; }
        public string LastUsedPort { get; set; }
        /// <summary>
        /// Indicates if the first check during the transfer dialog was done (TestPerson - Feature #55)
        /// </summary>
        public bool InitialConnectingDone { get; set; }

        /// <summary>
        /// Action: Adding a file to a list of programs
        /// </summary>
        public System.Action<ObservableCollection<ProgramFile>, ProgramFile> ListAction_Add
        {
            // When no action was set, a no-op is returned, so callers can invoke it without a null
            // check.
            get => _listAction_Add ?? ((a, b) => { });
        }
        /// <summary>
        /// Action: Removing a file from a list of programs
        /// </summary>
        public System.Action<ObservableCollection<ProgramFile>, ProgramFile> ListAction_Remove
        {
            get => _listAction_Remove ?? ((a, b) => { });
        }
        /// <summary>
        /// Action: Removing a file from a list of programs (at position)
        /// </summary>
        public System.Action<ObservableCollection<ProgramFile>, int> ListAction_RemoveAt
        {
            get => _listAction_RemoveAt ?? ((a, b) => { });
        }
        /// <summary>
        /// Method for informing the user about the currently running transfer part (only for connecting)
        /// </summary>
        public System.Action<string, string[]> SetBusyTextAction { get; set; }

        //methods
        /// <summary>
        /// Sets ignored portnames
        /// </summary>
        /// <param name="ignorePorts"></param>
        public void SetIgnorePorts(List<string> ignorePorts)
        {
            // A null list becomes an empty one, so the Contains checks on IgnorePorts need no null
            // guard.
            IgnorePorts = ignorePorts ?? new List<string>();
        }
        /// <summary>
        /// Refreshes the list of serial ports
        /// </summary>
        /// <param name="updatePorts"></param>
        public List<Port> GetAvailableSerialPortnames(bool updatePorts)
        {
            try
            {
                // Any failure is logged and gives an empty list, so a refresh continues with
                // nothing to probe.
                return new List<Port>(_serialPortManager.GetAvailableSerialPorts(updatePorts, IgnorePorts));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.COMMUNICATION_PortRequestError);
                return new List<Port>();
            }
        }
        /// <summary>
        /// Refreshs the connections between all interfaced devices
        /// </summary>
        /// <param name="initialRefresh"></param>
        public void RefreshConnections(bool initialRefresh = false)
        {
            // IsSleepMode starts as true, so nothing is refreshed until WakeupConnections has
            // cleared it.
            if (IsRefreshing || IsSleepMode)
                return;

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_RefreshingConnections, nameof(RefreshConnections), SourceFilePath, 235);

            //lock old calls
            IsRefreshing = true;

            if (initialRefresh)
            {
                SetBusyTextAction?.Invoke(nameof(Strings.Transfer_Busy_InitializingTransfer), new string[0]);
            }

            //init status variable
            bool globalError = false;

            //refresh serial port names
            List<Port> availablePorts = GetAvailableSerialPortnames(false);

            //init progess bar stuff
            int currentPortCount = 1;
            // The total includes the last used port and every USB and other port, and is used only
            // for the progress text.
            int availablePortCount = availablePorts?.Count ?? 0;

            //check if the prior used port must be loaded
            if (initialRefresh && !InitialConnectingDone && !string.IsNullOrWhiteSpace(LastUsedPort)
                && !IgnorePorts.Contains(LastUsedPort))
            {
                globalError = RefreshLastUsedPort(initialRefresh, availablePorts, availablePortCount, ref currentPortCount);
            }

            // A full search runs on every non-initial refresh, on an initial refresh before any
            // QDI result arrived, or when the last used port did not turn into a device
            // connection. If the last used serial port connected, InitialConnectingDone is already
            // true and the search is skipped.
            if (!initialRefresh || (initialRefresh && !InitialConnectingDone) || globalError)
            {
                //check if any device is already connected
                SerialDevice connectedPort = _availableDevices.Values.FirstOrDefault(d => d.ConnectionState >= ConnectionState.Connected &&
                                                                                            d.ConnectionState != ConnectionState.Error);
                if (connectedPort == null)
                {
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_PortsConnectedCount, nameof(RefreshConnections), SourceFilePath, 263,
                                        (availablePorts?.Count ?? 0).ToString()); //this is NOT the port count, because usually non-transferable USB-Serial devices are detected too

                    //start task
                    if (_availableDevices == null)
                        _availableDevices = new ConcurrentDictionary<Port, SerialDevice>();

                    //search and connect USB devices first
                    currentPortCount = RefreshUSBPorts(initialRefresh, availablePorts, currentPortCount, availablePortCount);

                    //connect other ports, but give connecting USB devices a moment first. If device is already connected, no restriction applies
                    if (availablePorts.Any(p => p.Type != Port.PortType.USB))
                    {
                        // USB devices still in Connecting are given 100 ms before other ports are
                        // probed, because RefreshOtherPorts stops once any device reaches a
                        // connected state.
                        if (_availableDevices.Any(d => d.Key.Type == Port.PortType.USB && d.Value.ConnectionState == ConnectionState.Connecting))
                        {
                            Task.Delay(100).Wait();
                        }
                    }

                    currentPortCount = RefreshOtherPorts(initialRefresh, availablePorts, currentPortCount, availablePortCount);
                }
                else //already connected port found
                {
                    RefreshConnectedPort(initialRefresh, connectedPort);
                }
            }

            //fire event
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_RefreshComplete, nameof(RefreshConnections), SourceFilePath, 288);

            //hide the notification
            SetBusyTextAction?.Invoke(null, null);

            //fire event
            OnConnectionRefresh?.Invoke(this);

            //toggle status variable
            IsRefreshing = false;
        }
        /// <summary>
        /// Refreshs the connections of the last used Port
        /// </summary>
        /// <param name="initialRefresh"></param>
        /// <param name="availablePorts"></param>
        /// <param name="availablePortCount"></param>
        /// <param name="currentPortCount"></param>
        /// <returns></returns>
        private bool RefreshLastUsedPort(bool initialRefresh, List<Port> availablePorts, int availablePortCount, ref int currentPortCount)
        {
            bool globalError = false;

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_PortsConnectedCount, nameof(RefreshLastUsedPort), SourceFilePath, 309, LastUsedPort);

            //get the port from the port list
            Port lastPort = availablePorts.FirstOrDefault(p => p.LongPortName == LastUsedPort);
            if (lastPort != null)
            {
                //update nitification
                if (initialRefresh)
                {
                    SetBusyTextAction?.Invoke(nameof(Strings.Transfer_Busy_InitializingCOMPorts), new[] { lastPort.LongPortName, currentPortCount.ToString(), availablePortCount.ToString() });
                    // The last used port takes the first progress slot, so the following scans
                    // continue counting from 2 of the same total.
                    currentPortCount++;
                }

                //get device
                SerialDevice device = _availableDevices.GetOrAdd(lastPort, p => new SerialDevice(p, OnAnswerReceived_Internal, OnErrorDetected_Internal, OnAnswerReceivedPreview_Internal, OnErrorDetectedPreview_Internal));

                //try to connect
                if (device.OpenConnection())
                {
                    //try to get device info
                    if (device.RequestDeviceInfo())
                    {
                        //remove from list
                        availablePorts.Remove(lastPort);

                        //other ports -> wait til first QDI returned
                        if (device.Port.Type != Port.PortType.Bluetooth)
                        {
                            // The wait ends as soon as a QDI answer or QDI error sets
                            // InitialConnectingDone. Otherwise the counter runs from 1 to 11 with
                            // a 50 ms delay each step, so the loop gives up after 10 delays, about
                            // 500 ms.
                            int counter = 1;
                            while (!InitialConnectingDone)
                            {
                                Task.Delay(50).Wait();
                                counter++;
                                //if nothing was returned after 500 ms, this port is not compatible
                                if (counter > 10)
                                    break;
                            }

                            //if no info could be read within 500 ms (?), it's not a device connection
                            if (device.ConnectionState < ConnectionState.Connecting || device.ConnectionState == ConnectionState.Error)
                            {
                                globalError = true;
                            }
                        }
                        else //serial port
                        {
                            //set status internally
                            lock (_lock)
                            {
                                // A serial port that answered the open and info request counts as
                                // the first connection at once, without waiting for QDI.
                                InitialConnectingDone = true;
                            }
                        }
                    }
                }
                else if (device.Port.Type == Port.PortType.Bluetooth)//serial device, but error when connecting                    
                {
                    //remove from list
                    availablePorts.Remove(lastPort);
                }
            }
            return globalError;
        }
        /// <summary>
        /// Connects to all unknown or unconnected USB serial ports and registers them in the available devices
        /// </summary>
        /// <param name="initialRefresh"></param>
        /// <param name="availablePorts"></param>
        /// <param name="currentPortCount"></param>
        /// <param name="availablePortCount"></param>
        /// <returns></returns>
        private int RefreshUSBPorts(bool initialRefresh, List<Port> availablePorts, int currentPortCount, int availablePortCount)
        {
            foreach (Port port in availablePorts.Where(p => p.Type == Port.PortType.USB).ToList())
            {
                //update nitification
                if (initialRefresh)
                {
                    SetBusyTextAction?.Invoke(nameof(Strings.Transfer_Busy_InitializingCOMPorts), new[] { port.LongPortName, currentPortCount.ToString(), availablePortCount.ToString() });
                    currentPortCount++;
                }

                //try to acquire available device
                SerialDevice device = null;
                if (_availableDevices.TryGetValue(port, out device))
                {
                    //if the port is on the ignore list, retire the device
                    if (IgnorePorts.Contains(port.LongPortName))
                    {
                        device.RetireDevice();
                        continue;
                    }
                }
                else//if device not available, create a new one
                {
                    if (IgnorePorts.Contains(port.LongPortName))
                        continue;
                    else
                    {
                        //create new Device                
                        device = new SerialDevice(port, OnAnswerReceived_Internal, OnErrorDetected_Internal, OnAnswerReceivedPreview_Internal, OnErrorDetectedPreview_Internal);

                        //add to list
                        _availableDevices.TryAdd(port, device);
                    }
                }

                //if device is not connected, try to connect
                bool isDeviceOk = device.IsBusy;
                if (!isDeviceOk && device.OpenConnection())
                {
                    //try to get device info
                    if (device.RequestDeviceInfo())
                    {
                        //if both successful and device info request was sent, let the other devices run
                        isDeviceOk = true;
                    }
                }
                if (!isDeviceOk)
                {
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ConnectionCouldNotBeOpened, nameof(RefreshUSBPorts), SourceFilePath, 432, port.ToString());
                    // Routing the failure through the internal handler retires the device for this
                    // port and fires OnConnectionRefresh before OnErrorDetected is forwarded.
                    OnErrorDetected_Internal(this, new Events.OnErrorDetectedEventArgs(ErrorCode.LOST_CONNECTION, port, null, "Connection with COM port lost.", false));
                }
            }

            return currentPortCount;
        }
        /// <summary>
        /// connects to all other serial ports, but waits till all USB ports have been loaded
        /// </summary>
        /// <param name="initialRefresh"></param>
        /// <param name="availablePorts"></param>
        /// <param name="currentPortCount"></param>
        /// <param name="availablePortCount"></param>
        /// <returns></returns>
        private int RefreshOtherPorts(bool initialRefresh, List<Port> availablePorts, int currentPortCount, int availablePortCount)
        {
            foreach (Port port in availablePorts.Where(p => p.Type != Port.PortType.USB).ToList())
            {
                //if any device was loaded successfully in the meantime, break
                if (_availableDevices.Any(d => d.Value.ConnectionState >= ConnectionState.Connected &&
                                                    d.Value.ConnectionState != ConnectionState.Error))
                    break;

                //update nitification
                if (initialRefresh)
                {
                    SetBusyTextAction?.Invoke(nameof(Strings.Transfer_Busy_InitializingCOMPorts), new[] { port.LongPortName, currentPortCount.ToString(), availablePortCount.ToString() });
                    currentPortCount++;
                }

                //try to acquire available device
                SerialDevice device = null;
                if (_availableDevices.TryGetValue(port, out device))
                {
                    //if the port is on the ignore list, retire the device
                    if (IgnorePorts.Contains(port.LongPortName))
                    {
                        device.RetireDevice();
                        continue;
                    }
                }
                else//if device not available, create a new one
                {
                    if (IgnorePorts.Contains(port.LongPortName))
                        continue;
                    else
                    {
                        //create new Device                
                        device = new SerialDevice(port, OnAnswerReceived_Internal, OnErrorDetected_Internal, OnAnswerReceivedPreview_Internal, OnErrorDetectedPreview_Internal);

                        //add to list
                        _availableDevices.TryAdd(port, device);
                    }
                }

                //if device is not connected, try to connect
                bool isDeviceOk = device.IsBusy;
                if (!isDeviceOk && device.OpenConnection())
                {
                    //try to get device info
                    if (device.RequestDeviceInfo())
                    {
                        //if both successful and device info request was sent, let the other devices run
                        isDeviceOk = true;

                        //stop only serial devices
                        if (device.Port.Type == Port.PortType.Bluetooth)
                        {
                            // Only a serial port ends the scan after a successful info request.
                            // Other non-USB ports keep the loop going.
                            break;
                        }
                    }
                }
                if (!isDeviceOk)
                {
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ConnectionCouldNotBeOpened, nameof(RefreshOtherPorts), SourceFilePath, 514, port.ToString());
                    OnErrorDetected_Internal(this, new Events.OnErrorDetectedEventArgs(ErrorCode.LOST_CONNECTION, port, null, "Connection with COM port lost.", false));
                }
            }

            return currentPortCount;
        }
        /// <summary>
        /// Refreshs an already connected port
        /// </summary>
        /// <param name="initialRefresh"></param>
        /// <param name="connectedPort"></param>
        private void RefreshConnectedPort(bool initialRefresh, SerialDevice connectedPort)
        {
            //update nitification
            if (initialRefresh)
            {
                // Only this one device is handled here, so the progress text always shows 1 of 1.
                SetBusyTextAction?.Invoke(nameof(Strings.Transfer_Busy_InitializingCOMPorts), new[] { connectedPort.Portname, 1.ToString(), 1.ToString() });
            }

            //doublecheck if the port can be loaded. Important for example, when the mobile phone is connected and the PTU gets loaded through USB
            bool isDeviceOk = connectedPort.IsBusy;
            if (!isDeviceOk)
            {
                //actually get an answer from the device
                if (IgnorePorts.Contains(connectedPort.Portname))
                {
                    //put connecton to sleep
                    connectedPort.PutConnectionToSleep();
                }
                else if (connectedPort.OpenConnection() && connectedPort.RequestDeviceInfo())
                {
                    isDeviceOk = true;
                }
            }
            if (!isDeviceOk)
            {
                Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ConnectionCouldNotBeOpened, nameof(RefreshConnectedPort), SourceFilePath, 560, (connectedPort.Portname ?? ""));
                OnErrorDetected_Internal(this, new Events.OnErrorDetectedEventArgs(ErrorCode.LOST_CONNECTION, connectedPort.Port, null, "Connection with COM port lost.", false));
            }
        }
        /// <summary>
        /// Puts all connections to sleep (closes them for the moment)
        /// </summary>
        public void PutConnectionsToSleep(bool forceWait = false)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ConnectionsToSleep, nameof(PutConnectionsToSleep), SourceFilePath, 576, _availableDevices.Count.ToString());

            //abort, if we're already asleep
            if (IsSleepMode == true)
            {
                Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ConnectionAlreadyAsleep, nameof(PutConnectionsToSleep), SourceFilePath, 580);
                return;
            }

            //lock calls
            IsSleepMode = true;
            lock (_lock)
            {
                // This resets the flag so the next wakeup tries the last used port again and waits
                // for a fresh QDI.
                InitialConnectingDone = false;
            }

            //request all devices to disconnect
            foreach (var device in _availableDevices)
            {
                //null check
                if (device.Value != null)
                {
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_PortCurrentCommunicationState, nameof(PutConnectionsToSleep), SourceFilePath, 595, device.Key.LongPortName, device.Value.ConnectionState.ToString());
                    device.Value.PutConnectionToSleep();
                }
                else
                {
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_DeviceIsNull, nameof(PutConnectionsToSleep), SourceFilePath, 600);
                }
            }

            if (forceWait)
            {
                Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_WaitForShutdown, nameof(PutConnectionsToSleep), SourceFilePath, 606);

                int tries = 0;
                // Each cycle asks every device that is not yet closed (NotConnected) to sleep again and then waits
                // 100 ms. tries runs from 0 to 100, so there are at most 101 cycles, about 10
                // seconds, before the method returns even if devices are still busy.
                do
                {
                    //check which ports are not ready
                    List<KeyValuePair<Port, SerialDevice>> busyDevices = _availableDevices.Where(d => d.Value.ConnectionState != ConnectionState.NotConnected).ToList() ?? new List<KeyValuePair<Port, SerialDevice>>();
                    Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_ConnectionsToSleep, nameof(PutConnectionsToSleep), SourceFilePath, 613, busyDevices.Count.ToString());

                    //abort here
                    if ((busyDevices == null || busyDevices.Count() == 0))
                    {
                        break;
                    }

                    //slow part down
                    foreach (var device in busyDevices)
                    {
                        //null check
                        if (device.Value != null)
                        {
                            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_PortCurrentCommunicationState, nameof(PutConnectionsToSleep), SourceFilePath, 625, device.Key.LongPortName, device.Value.ConnectionState.ToString());
                            device.Value.PutConnectionToSleep();
                        }
                        else
                        {
                            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_DeviceIsNull, nameof(PutConnectionsToSleep), SourceFilePath, 630);
                        }
                    }

                    //no break before 2nd cycle
                    Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_WaitingForShutdown, nameof(PutConnectionsToSleep), SourceFilePath, 635);
                    Task.Delay(100).Wait();
                } while (++tries <= 100);
            }

            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_PortsPutToSleep, nameof(PutConnectionsToSleep), SourceFilePath, 643, sw.Elapsed.TotalMilliseconds.ToString());
        }
        /// <summary>
        /// Wakups the connection to all available Com-Ports
        /// </summary>
        public void WakeupConnections()
        {
            Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_WakeupConnections, nameof(WakeupConnections), SourceFilePath, 648);

            //lock calls
            IsSleepMode = false;

            //connect again
            RefreshConnections(true);
        }

        //methods - store
        /// <summary>
        /// Sets up actions to list-operations
        /// </summary>
        /// <param name="addAction"></param>
        /// <param name="removeAction"></param>
        /// <param name="removeAtAction"></param>
        public void SetActions(Action<ObservableCollection<ProgramFile>, ProgramFile> addAction, Action<ObservableCollection<ProgramFile>, ProgramFile> removeAction, Action<ObservableCollection<ProgramFile>, int> removeAtAction)
        {
            _listAction_Add = addAction;
            _listAction_Remove = removeAction;
            _listAction_RemoveAt = removeAtAction;
        }

        //methods - raise
        private void OnAnswerReceived_Internal(object sender, Events.OnAnswerReceivedEventArgs args)
        {
            // A QDI answer marks the first connection as done. This ends the wait loop in
            // RefreshLastUsedPort and makes the next initial refresh skip the full search.
            if (args.Command.Typ == CommandTyp.QDI)
            {
                //set status internally
                lock (_lock)
                {
                    InitialConnectingDone = true;
                }

                //also fire connection-refresh event
                OnConnectionRefresh?.Invoke(sender);
            }

            //fire event 
            OnAnswerReceived?.Invoke(sender, args);
        }
        private void OnAnswerReceivedPreview_Internal(object sender, Events.OnAnswerReceivedPreviewEventArgs args)
        {
            //fire event 
            OnAnswerReceivedPreview?.Invoke(sender, args);
        }
        private void OnErrorDetected_Internal(object sender, Events.OnErrorDetectedEventArgs args)
        {
            //set status internally, important when communication problems occur during a transfer, preventing a next connection try         
            if (args.Command != null && args.Command.Typ == CommandTyp.QDI)
            {
                //set status
                lock (_lock)
                {
                    InitialConnectingDone = true;
                }
            }

            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_OnErrorDetected, nameof(OnErrorDetected_Internal), SourceFilePath, 717);

            switch (args.ErrorCode)
            {
                case ErrorCode.NONE:
                    break;
                // A lost connection retires the device for the source port and announces a
                // refresh. All other error codes are only forwarded.
                case ErrorCode.LOST_CONNECTION:
                    SerialDevice device;
                    if (_availableDevices.TryGetValue(args.SourcePort, out device))
                    {
                        device.RetireDevice();
                    }
                    OnConnectionRefresh?.Invoke(sender);
                    break;
            }

            //fire event            
            OnErrorDetected?.Invoke(sender, args);
        }
        private void OnErrorDetectedPreview_Internal(object sender, Events.OnErrorDetectedPreviewEventArgs args)
        {
            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_OnErrorDetectedPreview, nameof(OnErrorDetectedPreview_Internal), SourceFilePath, 748);

            OnErrorDetectedPreview?.Invoke(sender, args);
        }

        //methods - dispose
        public void Dispose()
        {
            Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_DisposingManager, nameof(Dispose), SourceFilePath, 755);

            //dispose system objects
            foreach (var device in _availableDevices)
            {
                // Each device is disposed before the dictionary is cleared. Afterwards the shared
                // port manager is disposed as well.
                device.Value?.Dispose();
            }
            _availableDevices.Clear();

            //dispose serial objects
            SerialPortManager.GetInstance().Dispose();
        }
    }
}
