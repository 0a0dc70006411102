/*
 * Keeps a selected serial device for a download view in step with the shared communication
 * manager. The constructor subscribes to the manager's connection-refresh event, hands it the
 * enabled ignore ports and starts a background refresh. Each refresh event merges the reported
 * devices into a local wrapper list, updates their states and picks the current device, saving its
 * port name to the user config when it changes. Dispose undoes the subscription and drops the
 * list. A command, enabled only in test mode with a valid config, opens one reusable binary data
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Data.Communication.Events;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utils;
using ASSIST_Plus.Views.Dialogs;

namespace ASSIST_Plus.ViewModels.MainContent 
{
    public class DownloadViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Fields

        private ShowBinaryDataWindow _binDataWindow;

        /// <summary>
        /// Holds one wrapper per port name and only grows during refreshes, so existing wrappers
        /// keep their state; it also serves as the lock object.
        /// </summary>
        private List<SerialDeviceWrapper> _avaliablePorts = new List<SerialDeviceWrapper>();

        #endregion

        #region Properties

        private SerialDeviceWrapper _serialDeviceWrapper;

        /// <summary>
        /// Stellt den aktuell ausgewählten Port dar.
        /// </summary>
        public SerialDeviceWrapper CurrentDevice
        {
            get => _serialDeviceWrapper;
            internal set
            {
                _serialDeviceWrapper = value;
                // Raises the notification on every assignment, even when the same wrapper is set
                // again on each refresh.
                OnPropertyChanged(nameof(CurrentDevice));
            }
        }


        #endregion

        #region Commands

        /// <summary>
        /// Zeigt Informationen von dem BIN-Content im PC.
        /// </summary>
        public ICommand BINContentInfoCommand { get; }

        #endregion

        public DownloadViewModel()
        {
            #region Commands

            // The command is executable only while the current config is valid and test mode is
            // active.
            BINContentInfoCommand = new RelayCommand(ShowBINContentInfo, o => Globals.Instance.CurrentConfigValid && Globals.Instance.UserConfig.TestModeActive);

            #endregion

            // Dispose must remove this handler, or the manager keeps this instance alive and keeps
            // calling RefreshPortList on it.
            Globals.Instance.CommunicationManager.OnConnectionRefresh += RefreshPortList;
            // Only ignore entries whose Item2 is true pass their Item1 on; if IgnorePortList is
            // null, null is passed.
            Globals.Instance.CommunicationManager.SetIgnorePorts(Globals.Instance.UserConfig.IgnorePortList?.Where(i => i.Item2)
                .Select(i => i.Item1).ToList());

            // RefreshPorts is async void, so the constructor does not wait for the refresh to
            // finish.
            RefreshPorts();
        }

        public void Dispose()
        {
            Globals.Instance.CommunicationManager.OnConnectionRefresh -= RefreshPortList;
            // Only a non-empty list is cleared and set to null.
            if (!_avaliablePorts.IsNullOrEmpty())
            {
                _avaliablePorts.Clear();
                _avaliablePorts = null;
            }

            CurrentDevice = null;
        }

        /// <summary>
        /// Lädt die Portliste neu.
        /// </summary>
        public async void RefreshPorts()
        {
            CommunicationManager comManager = Globals.Instance.CommunicationManager;
            // No refresh is started in sleep mode; otherwise RefreshConnections(false) runs on a
            // thread-pool thread instead of the caller's.
            if (!comManager.IsSleepMode)
            {
                await Task.Run(() => { comManager.RefreshConnections(false); });
            }
        }

        #region CommandHandling

        /// <summary>
        /// Zeigt die BIN-Content Dialog an.
        /// </summary>
        private void ShowBINContentInfo(object obj)
        {
            // The window is created once and reused: a hidden one is shown again, a visible one is
            // focused, and both are set back to Normal so a minimized window reappears.
            if (_binDataWindow == null) _binDataWindow = new ShowBinaryDataWindow();
            if (!_binDataWindow.IsVisible)
            {
                _binDataWindow.ShowExtended();

                _binDataWindow.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                _binDataWindow.Focus();
                _binDataWindow.WindowState = System.Windows.WindowState.Normal;
            }
        }
        #endregion

        void OnDriverCheck(bool result) 
        {

        }

        /// <summary>
        /// Events für die Aktualisierung von Ports
        /// </summary>
        private void RefreshPortList(object sender)
        {
            try
            {
                //Hinzufügen von Devices wenn nicht bereits existent
                foreach (SerialDevice device in Globals.Instance.CommunicationManager.AvailableSerialDevices)
                {
                    // Example: with a wrapper for COM3 already present and COM3 and COM4 reported,
                    // only a wrapper for COM4 is added.
                    if (_avaliablePorts.FirstOrDefault(w => w.SerialDevice.Portname == device.Portname) == null)
                        lock (_avaliablePorts)
                        {
                            _avaliablePorts.Add(new SerialDeviceWrapper(device));
                        }
                }

                List<SerialDeviceWrapper> ports;
                lock (_avaliablePorts)
                    ports = _avaliablePorts?.ToList() ?? new List<SerialDeviceWrapper>();
                ports.ForEach(p => p.UpdateConnectionState());
                // Candidates must have a port name and must not be in the Error, NotConnected or
                // Connecting state.
                List<SerialDeviceWrapper> filteredPorts = ports
                    .Where(d => !string.IsNullOrWhiteSpace(d.SerialDevice.Portname) && d.ConnectionState != ConnectionState.Error &&
                                d.ConnectionState != ConnectionState.NotConnected && d.ConnectionState != ConnectionState.Connecting).ToList();
                
                // If any states are ordered at or above Connected, the first such port wins;
                // otherwise the first candidate is used. Example: COM3 in a non-excluded state
                // below Connected and COM4 Connected gives COM4. With no candidates, the device
                // becomes a wrapper with a blank port name, or null if there is none.
                if (filteredPorts.Any())
                {
                    // Überprüft ob es einen verbundenen Port gibt
                    if (filteredPorts.Any(i => i.ConnectionState >= ConnectionState.Connected))
                    {
                        CurrentDevice =
                            filteredPorts.FirstOrDefault(i => i.ConnectionState >= ConnectionState.Connected);
                    }
                    else
                    {
                        CurrentDevice = filteredPorts.FirstOrDefault();
                    }

                    // The config is saved and the manager told only when the port name differs,
                    // not on every refresh.
                    if (CurrentDevice != null && Globals.Instance.UserConfig.LastUsedCOMPort !=
                        CurrentDevice.SerialDevice.Portname)
                    {
                        Globals.Instance.UserConfig.LastUsedCOMPort = CurrentDevice.SerialDevice.Portname;
                        Globals.Instance.SaveUserConfig();
                        Globals.Instance.CommunicationManager.LastUsedPort =
                            Globals.Instance.UserConfig.LastUsedCOMPort;
                    }
                }
                else
                {
                    // Setzt CurrentDevice auf NotSelected
                    CurrentDevice =
                        ports.FirstOrDefault(i => string.IsNullOrWhiteSpace(i.SerialDevice.Portname));
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so the handler never throws back to the
                // event raiser.
                Logger.Exception(exc, LogLevel.Error, LogMessage.COMMUNICATION_RefreshCurrentDevice);
            }
        }
        #region PropertyChanged

        /// <summary>
        /// Keeps the event's backing delegate field out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

}
