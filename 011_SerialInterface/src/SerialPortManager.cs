/*
 * Keeps one Port record per COM name in a dictionary that GetAvailableSerialPorts brings in line
 * with the names the operating system reports. A WMI query over one PnP device class then labels
 * each known port as USB, Bluetooth or unspecified and marks some as ignored. When updating is
 * requested, each eligible Bluetooth port is probed by opening a SerialInterface on it, and the
 * ports that open are flagged in range. GetSerialInterface hands out a single shared
 * SerialInterface per port, so callers must list ports before asking for an interface, and Dispose
 * disposes every interface held.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Linq;
using System.Text.RegularExpressions;

namespace SerialInterface
{
    /// <summary>
    /// Holds one COM port's short name, its classification, a cached display name, the
    /// SerialInterface attached to it, and the flags set by the WMI scan and the Bluetooth probe.
    /// </summary>
    public class Port
    {
        /// <summary>
        /// The listing sorts by these integer values, so USB (0) ports come first, then Bluetooth
        /// (1), then NotSpecified (2).
        /// </summary>
        public enum PortType
        {
            USB,
            Bluetooth,
            NotSpecified,
        }


        /// <summary>
        /// Filled on the first read of LongPortName that yields a non-blank text; after that,
        /// changes to PortName or Type no longer change the display name.
        /// </summary>
        private string _longPortName;
        public string PortName { get; set; }
        public string LongPortName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_longPortName))
                {
                    // For example, PortName "COM5" with Type Bluetooth gives "COM5 (Bluetooth)",
                    // while NotSpecified gives plain "COM5".
                    _longPortName = Type != PortType.NotSpecified ? PortName + " (" + Type.ToString() + ")" : PortName;
                }
                return _longPortName;
            }
        }
        /// <summary>
        /// Set by GetSerialInterface or by the Bluetooth probe, and disposed when the port
        /// disappears from the system list or the manager is disposed.
        /// </summary>
        public SerialInterface Interface { get; set; }
        public PortType Type { get; set; } = PortType.NotSpecified;
        /// <summary>
        /// The default is the same text GetBluetoothAddress returns when it cannot extract an
        /// address; CheckPorts ignores Bluetooth ports that keep it.
        /// </summary>
        public string BluetoothAddress { get; set; } = "000000000000";
        /// <summary>
        /// Defaults to false, so a port that the WMI scan does not match stays listed as
        /// NotSpecified.
        /// </summary>
        public bool Ignored { get; set; }
        /// <summary>
        /// Read only for Bluetooth ports and only when the listing is built with updatePorts true.
        /// </summary>
        public bool IsInRange { get; set; }

        /// <summary>
        /// Uses the same two fields as Equals; a null PortName makes the whole expression null,
        /// which becomes 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (PortName?.GetHashCode() ^ Type.GetHashCode()) ?? 0;
        }
        public override bool Equals(object obj)
        {
            // With no operator overload, == here compares references.
            if (this == obj)
                return true;
            if (obj is Port port)
            {
                // String comparison is ordinal and case-sensitive, so "COM3" and "com3" are
                // different ports.
                if (PortName != port.PortName) return false;
                if (Type != port.Type) return false;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// [Singleton]
    /// 
    /// Listing available Serial Ports and provides access to its Serial Interface
    /// </summary>
    public class SerialPortManager : IDisposable
    {
        private static SerialPortManager singletonObject;

        /// <summary>
        /// Keyed by the short names from SerialPort.GetPortNames; entries persist between calls, so
        /// Type, the flags and the attached interface carry over from one listing to the next.
        /// </summary>
        private Dictionary<string, Port> PortDictionary = new Dictionary<string, Port>();
        /// <summary>
        /// Filled by the probe, cleared at the start of each probe run, and returned as this same
        /// list object.
        /// </summary>
        private List<string> btDeviceList = new List<string>();

        /// <summary>
        /// Guards additions to btDeviceList.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Private so instances come only from GetInstance.
        /// </summary>
        private SerialPortManager()
        {
        }

        /// <summary>
        /// gets single instance of SerialPortManager
        /// </summary>
        /// <returns></returns>
        public static SerialPortManager GetInstance()
        {
            // Creates the instance on the first call and returns that same object on every later
            // call.
            if (singletonObject == null)
            {
                singletonObject = new SerialPortManager();
            }
            return singletonObject;
        }

        /// <summary>
        /// returns list with all available ports, ordered by port type
        /// </summary>
        /// <returns>list of available ports</returns>
        public List<Port> GetAvailableSerialPorts(bool updatePorts = true, List<string> ignoredPorts = null)
        {
            var lstPorts = new List<Port>();
            // Snapshot of the port names the system reports right now; all adds and removals below
            // are measured against it.
            var actualAvailablePorts = new List<string>(System.IO.Ports.SerialPort.GetPortNames());

            //Add new Ports (with key)
            foreach (var item in actualAvailablePorts)
            {
                // New names get a default Port: NotSpecified, not ignored, not in range, no
                // interface.
                if (!PortDictionary.ContainsKey(item))
                {
                    Port p = new Port();
                    p.PortName = item;
                    PortDictionary.Add(item, p);
                }
            }

            //Remove obsolot Ports
            foreach (var item in PortDictionary.Keys.Where(p => !actualAvailablePorts.Contains(p)).ToList())
            {
                // The stale keys were copied with ToList before this loop, so removing entries
                // does not break enumeration; disposing the interface closes its port if open.
                var port = PortDictionary[item];
                if (port != null)
                {
                    port.Interface?.Dispose();
                    PortDictionary.Remove(item);

                }
            }

            // Any failure in the WMI scan or the probe is swallowed, and the list is built from
            // whatever classification the ports already carry.
            try
            {
                CheckPorts(updatePorts, ignoredPorts ?? new List<string>());
            }
            catch (Exception)
            {
            }

            // Ignored ports are dropped; with updatePorts true a Bluetooth port must also be in
            // range, e.g. an out-of-range Bluetooth COM4 is left out, but with updatePorts false
            // it is listed.
            foreach (var item in PortDictionary)
            {
                if (!item.Value.Ignored)
                {
                    if (!updatePorts || item.Value.Type != Port.PortType.Bluetooth || item.Value.IsInRange)
                    {
                        lstPorts.Add(item.Value);
                    }
                }
            }
            // OrderBy is stable, so ports of the same type keep the dictionary's enumeration
            // order.
            return lstPorts.OrderBy((Port p) => (int)p.Type).ToList();
        }

        /// <summary>
        /// returns the serial interface of the passed port, creates it if needed
        /// </summary>
        /// <param name="portname"></param>
        /// <param name="OnAnswerReceived"></param>
        /// <param name="OnError"></param>
        /// <returns></returns>
        public SerialInterface GetSerialInterface(string portname, OnAnswerReceived OnAnswerReceived, OnErrorDetected OnError)
        {            
            // Read fresh so a port unplugged since the last listing is refused.
            var actualAvailablePorts = new List<string>(System.IO.Ports.SerialPort.GetPortNames());

            // Accepts either form, e.g. "COM5 (Bluetooth)" becomes "COM5"; a name without a COM
            // number becomes empty and matches nothing.
            portname = GetShortPortName(portname);

            // The port must be both reported now and already in the dictionary, so
            // GetAvailableSerialPorts has to run after the port appears; otherwise null comes
            // back.
            if (actualAvailablePorts.Contains(portname) && PortDictionary.ContainsKey(portname))
            {
                var port = PortDictionary[portname];
                // One interface per port is reused; callbacks passed on later calls are attached
                // to an interface that already exists (a second time is ignored).
                if (port.Interface == null)
                {
                    port.Interface = new SerialInterface(portname, new StdProtocol(), OnAnswerReceived, OnError);
                }
                else
                {
                    port.Interface.SetCallbacks(OnAnswerReceived, OnError);
                }

                // The interface is returned unopened unless the probe already opened it; the
                // caller calls OpenPort.
                return port.Interface;
            }
            return null;
        }


        /// <summary>
        /// dispose all created serial ports
        /// </summary>
        public void Dispose()
        {
            // Disposing closes every interface's port and empties the dictionary, but the
            // singleton stays usable and the next listing rebuilds the entries.
            if (PortDictionary != null)
            {
                foreach (var item in PortDictionary)
                {
                    item.Value?.Interface?.Dispose();
                }
                PortDictionary.Clear();
            }
        }

        /// <summary>
        /// Labels each known port from the WMI PnP entities of one device class, reading only Name
        /// and DeviceID, then optionally probes the Bluetooth ports.
        /// </summary>
        private void CheckPorts(bool updatePorts, List<string> ignoredPorts)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name,DeviceID FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\""))
            {
                using (var collection = searcher.Get())
                {
                    foreach (var obj in collection)
                    {
                        string deviceId = obj.GetPropertyValue("DeviceID").ToString();
                        string btAddress = GetBluetoothAddress(deviceId);
                        // Upper-casing makes the later "BLUETOOTH" and "USB" checks
                        // case-insensitive; the COM number is unaffected.
                        var name = obj.GetPropertyValue("Name")?.ToString().ToUpper();
                        // Matches by the COM name embedded in the entity name, e.g. a name ending
                        // in "(COM7)" finds the COM7 entry; entities without a COM name match no
                        // port with a non-empty name.
                        var port = PortDictionary.Values?.Where(p => GetShortPortName(name) == p.PortName).FirstOrDefault();

                        if (port != null)
                        {
                            // Bluetooth is tested first, so a name containing both words counts as
                            // Bluetooth.
                            if (name.Contains("BLUETOOTH"))
                            {
                                port.Type = Port.PortType.Bluetooth;
                                port.BluetoothAddress = btAddress;
                                // The port stays visible only if the extracted address is twelve
                                // characters long and differs from the default; a device ID with
                                // fewer than five '&' segments keeps the default and hides the
                                // port.
                                if (port.BluetoothAddress != "000000000000" && port.BluetoothAddress.Length == 12)
                                {
                                    port.Ignored = false;
                                }
                                else
                                {
                                    port.Ignored = true;
                                }
                            }
                            else if (name.Contains("USB"))
                            {
                                port.Type = Port.PortType.USB;
                                port.Ignored = false;
                            }
                            else
                            {
                                // Ports WMI reports that are neither Bluetooth nor USB are hidden
                                // from the listing.
                                port.Type = Port.PortType.NotSpecified;
                                port.Ignored = true;
                            }
                        }
                    }
                }

                // Probing opens ports, so it runs only when the caller asks for an update.
                if (updatePorts)
                {
                    // Eligible ports are visible Bluetooth ports whose long name is not in the
                    // caller's list, so ignoredPorts entries must use the long form such as "COM5
                    // (Bluetooth)".
                    var btPorts = PortDictionary.Values.Where(p => p.Type == Port.PortType.Bluetooth && !p.Ignored && !ignoredPorts.Contains(p.LongPortName)).Select(p => p.PortName).ToList();
                    // Only the ports about to be probed are reset; excluded ports keep their
                    // previous IsInRange value.
                    foreach (var probed in PortDictionary.Values.Where(p => btPorts.Contains(p.PortName)))
                    {
                        probed.IsInRange = false;
                    }
                    foreach (var port in GetPortsWhereBtDeviceIsNearby(btPorts))
                    {
                        // The probe returns short names already, so GetShortPortName returns them
                        // unchanged here.
                        var serialPort = PortDictionary.Values.Where(p => GetShortPortName(port) == p.PortName).FirstOrDefault();
                        if (serialPort != null)
                        {
                            // IsInRange is cleared for every probed port before the scan and set
                            // to true here only for ports found in range.
                            serialPort.IsInRange = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first "COM" followed by digits, e.g. "COM12 (Bluetooth)" gives "COM12";
        /// matching is case-sensitive, so "com3" gives an empty string.
        /// </summary>
        private string GetShortPortName(string longPortName)
        {
            var match = Regex.Match(longPortName, @"(COM)([0-9]+)");
            if (match.Success)
            {
                return match.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the fifth '&amp;'-separated segment of the device ID up to its first '_'; its
        /// length is not checked here, since CheckPorts does that.
        /// </summary>
        private string GetBluetoothAddress(string deviceId)
        {
            string result = "000000000000";
            if (string.IsNullOrEmpty(deviceId))
            {
                return result;
            }

            var ar = deviceId.Split('&');
            if (ar.Length > 4)
            {
                result = ar[4].Split('_')[0];
            }

            return result;
        }

        /// <summary>
        /// Ports are probed one after another on the calling thread, so each OpenPort attempt adds
        /// to how long the listing takes.
        /// </summary>
        List<string> GetPortsWhereBtDeviceIsNearby(List<string> btPorts)
        {
            // Clearing first makes the result reflect only this run.
            btDeviceList.Clear();
            foreach (var port in btPorts)
            {
                // Every eligible port is probed, so each nearby Bluetooth port is marked in range.
                CreateAndOpenSerialInterface(port);
            }
            return btDeviceList;
        }

        /// <summary>
        /// Returns true only when the port opens; a successfully probed port is left open. A name
        /// missing from the dictionary throws, which is caught and reported as false.
        /// </summary>
        private bool CreateAndOpenSerialInterface(string portName)
        {
            SerialInterface serialInterface = null;
            try
            {
                if (PortDictionary[portName].Interface == null)
                {
                    // Probe interfaces are created without callbacks and stay stored on the port,
                    // so a later GetSerialInterface returns this same interface and attaches its
                    // callbacks to it.
                    PortDictionary[portName].Interface = new SerialInterface(portName, new StdProtocol(), null, null);
                }
                serialInterface = PortDictionary[portName].Interface;
                // OpenPort reports the port's open state; when opening throws, it closes the port
                // and returns false.
                if (serialInterface != null && serialInterface.OpenPort())
                {
                    lock (m_lock)
                    {
                        btDeviceList.Add(portName);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Dumps every Win32_USBHub instance to the console; an exception for one object is printed
        /// and the loop moves on to the next.
        /// </summary>
        private void Debug_PrintAllDevicesWin32USBHub()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_USBHub"))
            {
                using (var collection = searcher.Get())
                {
                    if (collection != null)
                    {
                        foreach (var obj in collection)
                        {
                            try
                            {
                                Debug_PrintAllPropertiesWin32USBHub(obj);
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints a fixed set of properties; array properties are written element by element with
        /// no separator, so the values 1 and 0 print as "10".
        /// </summary>
        private void Debug_PrintAllPropertiesWin32USBHub(ManagementBaseObject obj)
        {
            System.Console.WriteLine("\n============================================");
            System.Console.WriteLine("Name: " + obj.GetPropertyValue("Name")?.ToString());
            System.Console.WriteLine("DeviceID: " + obj.GetPropertyValue("DeviceID")?.ToString());
            System.Console.WriteLine("Availability: " + obj.GetPropertyValue("Availability")?.ToString());
            System.Console.WriteLine("Caption: " + obj.GetPropertyValue("Caption")?.ToString());
            System.Console.WriteLine("ClassCode: " + obj.GetPropertyValue("ClassCode")?.ToString());
            System.Console.WriteLine("ConfigManagerUserConfig: " + obj.GetPropertyValue("ConfigManagerUserConfig")?.ToString());
            System.Console.WriteLine("CreationClassName: " + obj.GetPropertyValue("CreationClassName")?.ToString());
            var CurrentAlternateSettings = obj.GetPropertyValue("CurrentAlternateSettings");
            System.Console.Write("CurrentAlternateSettings: ");
            if (CurrentAlternateSettings != null)
            {
                // The cast throws if WMI returns another type, and the caller's catch prints the
                // message.
                foreach (var ch in (UInt16[])CurrentAlternateSettings)
                {
                    System.Console.Write(ch);
                }
            }
            System.Console.Write("\n");
            System.Console.WriteLine("CurrentConfigValue: " + obj.GetPropertyValue("CurrentConfigValue")?.ToString());
            System.Console.WriteLine("Description: " + obj.GetPropertyValue("Description")?.ToString());
            System.Console.WriteLine("ErrorCleared: " + obj.GetPropertyValue("ErrorCleared")?.ToString());
            System.Console.WriteLine("ErrorDescription: " + obj.GetPropertyValue("ErrorDescription")?.ToString());
            System.Console.WriteLine("GangSwitched: " + obj.GetPropertyValue("GangSwitched")?.ToString());
            System.Console.WriteLine("Install Date: " + obj.GetPropertyValue("InstallDate")?.ToString());
            System.Console.WriteLine("LastErrorCode: " + obj.GetPropertyValue("LastErrorCode")?.ToString());
            System.Console.WriteLine("NumberOfConfigs: " + obj.GetPropertyValue("NumberOfConfigs")?.ToString());
            System.Console.WriteLine("NumberOfPorts: " + obj.GetPropertyValue("NumberOfPorts")?.ToString());
            System.Console.WriteLine("PNP Device ID: " + obj.GetPropertyValue("PNPDeviceID")?.ToString());
            var PowerManagementCapabilities = obj.GetPropertyValue("PowerManagementCapabilities");
            System.Console.Write("PowerManagementCapabilities: ");
            if (PowerManagementCapabilities != null)
            {
                foreach (var ch in (UInt16[])PowerManagementCapabilities)
                {
                    System.Console.Write(ch);
                }
            }
            System.Console.Write("\n");
            System.Console.WriteLine("Power Management Supported: " + obj.GetPropertyValue("PowerManagementSupported")?.ToString());
            System.Console.WriteLine("Protocol Code: " + obj.GetPropertyValue("ProtocolCode")?.ToString());
            System.Console.WriteLine("Status: " + obj.GetPropertyValue("Status")?.ToString());
            System.Console.WriteLine("StatusInfo: " + obj.GetPropertyValue("StatusInfo")?.ToString());
            System.Console.WriteLine("SubclassCode: " + obj.GetPropertyValue("SubclassCode")?.ToString());
            System.Console.WriteLine("System Creation Class Name: " + obj.GetPropertyValue("SystemCreationClassName")?.ToString());
            System.Console.WriteLine("SystemName: " + obj.GetPropertyValue("SystemName")?.ToString());
            System.Console.WriteLine("USBVersion: " + obj.GetPropertyValue("USBVersion")?.ToString());
            System.Console.WriteLine("ConfigManagerErrorCode: " + obj.GetPropertyValue("ConfigManagerErrorCode")?.ToString());
            System.Console.WriteLine("\n============================================");
        }

        /// <summary>
        /// Runs the same device-class query as CheckPorts but selects every property, for console
        /// inspection.
        /// </summary>
        private void Debug_PrintAllDevicesWin32PNP()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\""))
            {
                using (var collection = searcher.Get())
                {
                    if (collection != null)
                    {
                        foreach (var obj in collection)
                        {
                            try
                            {
                                Debug_PrintAllPropertiesWin32PNP(obj);
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints a fixed set of PnP properties; string arrays are concatenated with no separator.
        /// </summary>
        private void Debug_PrintAllPropertiesWin32PNP(ManagementBaseObject obj)
        {
            System.Console.WriteLine("\n--------------------------------------------");
            System.Console.WriteLine("Name: " + obj.GetPropertyValue("Name")?.ToString());
            System.Console.WriteLine("Availability: " + obj.GetPropertyValue("Availability")?.ToString());
            System.Console.WriteLine("Caption: " + obj.GetPropertyValue("Caption")?.ToString());
            System.Console.WriteLine("ClassGUID: " + obj.GetPropertyValue("ClassGuid")?.ToString());
            var compatibleId = obj.GetPropertyValue("CompatibleID");
            System.Console.Write("CompatibleID: ");
            if (compatibleId != null)
            {
                foreach (var ch in (String[])compatibleId)
                {
                    System.Console.Write(ch);
                }
            }
            System.Console.Write("\n");
            System.Console.WriteLine("ConfigManagerErrorCode: " + obj.GetPropertyValue("ConfigManagerErrorCode")?.ToString());
            System.Console.WriteLine("ConfigManagerUserConfig: " + obj.GetPropertyValue("ConfigManagerUserConfig")?.ToString());
            System.Console.WriteLine("CreationClassName: " + obj.GetPropertyValue("CreationClassName")?.ToString());
            System.Console.WriteLine("Description: " + obj.GetPropertyValue("Description")?.ToString());
            System.Console.WriteLine("DeviceID: " + obj.GetPropertyValue("DeviceID")?.ToString());
            System.Console.WriteLine("ErrorCleared: " + obj.GetPropertyValue("ErrorCleared")?.ToString());
            System.Console.WriteLine("ErrorDescription: " + obj.GetPropertyValue("ErrorDescription")?.ToString());
            var hardwareId = obj.GetPropertyValue("HardwareID");
            System.Console.Write("Hardware ID: ");
            if (hardwareId != null)
            {
                foreach (var ch in (string[])hardwareId)
                {
                    System.Console.Write(ch);
                }
            }
            System.Console.Write("\n");
            System.Console.WriteLine("Install Date: " + obj.GetPropertyValue("InstallDate")?.ToString());
            System.Console.WriteLine("LastErrorCode: " + obj.GetPropertyValue("LastErrorCode")?.ToString());
            System.Console.WriteLine("Manufacturer: " + obj.GetPropertyValue("Manufacturer")?.ToString());
            // Printed through ToString, which for an array yields its type name rather than its
            // elements.
            System.Console.WriteLine("Power Management Capabilities: " + obj.GetPropertyValue("PowerManagementCapabilities")?.ToString());
            System.Console.WriteLine("Power Management Supported: " + obj.GetPropertyValue("PowerManagementSupported")?.ToString());
            System.Console.WriteLine("Service: " + obj.GetPropertyValue("Service")?.ToString());
            System.Console.WriteLine("Status: " + obj.GetPropertyValue("Status")?.ToString());
            System.Console.WriteLine("StatusInfo: " + obj.GetPropertyValue("StatusInfo")?.ToString());
            System.Console.WriteLine("System Creation Class Name: " + obj.GetPropertyValue("SystemCreationClassName")?.ToString());
            System.Console.WriteLine("SystemName: " + obj.GetPropertyValue("SystemName")?.ToString());
            System.Console.WriteLine("Present: " + obj.GetPropertyValue("Present")?.ToString());
            System.Console.WriteLine("PNP Class: " + obj.GetPropertyValue("PNPClass")?.ToString());
            System.Console.WriteLine("PNP Device ID: " + obj.GetPropertyValue("PNPDeviceID")?.ToString());
            System.Console.WriteLine("\n--------------------------------------------");
        }
    }
}
