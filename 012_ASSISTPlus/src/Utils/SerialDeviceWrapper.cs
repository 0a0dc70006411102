/*
 * Wraps a serial pipette device for a WPF UI. It exposes bindable busy and connection state, plus
 * commands that send the open program to the device or copy values back from it. Every device
 * request goes through InvokeCommand, which parks at most one action in a single slot
 * (_waitingCommand/_waitingAction). The action runs at once if the device is idle, or later from
 * the NoLongerBusy handler. Device answers drive a chain: an info answer asks for the program
 * list, a list answer reads programs matching the display name, and a read answer either sets
 * CanSynchronize or, while synchronizing, writes deck offsets and start heights into the current
 * config. A one-shot timer clears the busy flag about a second after the device goes idle with
 * nothing parked, and DetermineStatus then recomputes the shown state.
 */
using ASSIST_Plus.Converter;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Data.Communication.CustomCommands;
using ASSIST_Plus.Data.Communication.Events;
using ASSIST_Plus.Data.Communication.ProgramData;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telerik.Windows.Controls.Data.Validation;
using System.Runtime.CompilerServices;
using System.Timers;
using SerialInterface.Commands;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.EventArgs;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Utils
{
    /// <summary>
    /// Raises PropertyChanged for CanSend and CanSynchronize whenever a value they read changes.
    /// Bindings to those computed properties depend on that.
    /// </summary>
    public class SerialDeviceWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Timer interval in milliseconds, so the busy flag is cleared one second after the device
        /// goes idle.
        /// </summary>
        private const int BUSYCHANGE_TIMEOUT = 1000;
        /// <summary>
        /// With AutoReset false the timer fires once per Start. Elapsed runs on a thread-pool
        /// thread, so the busy and state setters it calls raise PropertyChanged off the UI thread.
        /// </summary>
        private readonly Timer _isBusyToggleDelay = new Timer(BUSYCHANGE_TIMEOUT)
        {
            AutoReset = false,
            Interval = BUSYCHANGE_TIMEOUT
        };
        /// <summary>
        /// The single parked device action. RunWaitingAction takes it with an atomic exchange, so
        /// it runs once at most.
        /// </summary>
        private Action _waitingAction;
        /// <summary>
        /// Name of the parked command and the lock on the slot. Any non-null value, including the
        /// empty default name, means occupied. It is reset to null only after the parked action
        /// returns.
        /// </summary>
        private string _waitingCommand;
        private Pipette _pipette;
        private ICommand _sendToPipetteCommand;
        private SerialDevice _serialDevice;
        private ICommand _synchronizeCommand;
        private bool _isDeviceBusy;
        private ConnectionState _connectionState;
        /// <summary>
        /// Raw flag from the last non-synchronizing read answer. CanSynchronize combines it with
        /// further checks.
        /// </summary>
        private bool _canSynchronize;
        /// <summary>
        /// Order matters here: ClearEvents and the event subscriptions dereference SerialDevice, so
        /// they must follow its assignment. The handlers are hooked up before the program list is
        /// requested, so the answer is not missed.
        /// </summary>
        public SerialDeviceWrapper(SerialDevice serialDevice)
        {
            InitializeActions();

            // Until the device's program list is loaded, Busy is shown instead of the
            // device's own state.
            this.ConnectionState = serialDevice.LoadedProgramList ? serialDevice.ConnectionState : ConnectionState.Busy;
            this.SerialDevice = serialDevice;
            // Looks up the library pipette that matches the device's model number. The result
            // drives PipetteName.
            this.Pipette = PipetteConverter.ConvertPipette(this.SerialDevice.ModelNumber, Globals.Instance.Library.Pipettes);
            // Both commands can execute only while a config is open, so their handlers can assume
            // CurrentConfig is non-null.
            this.SendToPipetteCommand = new RelayCommand(SendToPipette,
                                                         obj => Globals.Instance.CurrentConfig != null);
            this.SynchronizeCommand = new RelayCommand(SynchronizePipette,
                                                       obj => Globals.Instance.CurrentConfig != null);

            ClearEvents();
            this.SerialDevice.OnAnswer += SerialDevice_OnAnswer;
            this.SerialDevice.OnError += SerialDevice_OnError;
            this.SerialDevice.NoLongerBusy += SerialDevice_NoLongerBusy;

            // If device info is already loaded, the program list is requested now. Otherwise the
            // GetInfo answer handler requests it later.
            if (serialDevice.LoadedInfo)
            {
                InvokeCommand(() => this.SerialDevice.RequestProgramList(), 
                              $"{nameof(SerialDevice)}.{nameof(SerialDevice.RequestProgramList)}");
            }
        }

        /// <summary>
        /// Only the timer is wired here, and SerialDevice stays null. Members that dereference it,
        /// such as ClearEvents, and CanSend once a display name is set, need it assigned first.
        /// </summary>
        public SerialDeviceWrapper()
        {
            InitializeActions();
        }

        /// <summary>
        /// Sending needs an idle wrapper, a non-blank display name, a Connected and compatible device,
        /// and a state other than DeviceIncompatible.
        /// </summary>
        public bool CanSend
        {
            get
            {
                // The device's own state and the wrapper's shown state are both checked. The
                // wrapper can show DeviceIncompatible while the device reports Connected.
                return !IsDeviceBusy
                    && (!string.IsNullOrWhiteSpace(Globals.Instance.CurrentConfig?.DisplayNameOnPipette)
                        && this.SerialDevice.ConnectionState == ConnectionState.Connected
                        && this.SerialDevice.DeviceIsCompatible)
                    && (!(this.ConnectionState == ConnectionState.DeviceIncompatible));
            }
        }

        /// <summary>
        /// Synchronizing is offered only when a read answer found a program with the current UUID,
        /// sending is possible, the config allows syncing, and no valid-character restriction is
        /// set.
        /// </summary>
        public bool CanSynchronize
        {
            get
            {
                // If CurrentConfig is null, "is true" fails and the chain stops before
                // _validCharacters is read, so no null dereference happens there.
                return _canSynchronize
                        && CanSend
                        && Globals.Instance.CurrentConfig?.CanSync() is true
                        && string.IsNullOrEmpty(Globals.Instance.CurrentConfig._validCharacters);
            }
            set
            {
                // Notifies only on a real change. ConnectionState and CanSend are raised too,
                // because bound views refresh them together with this flag.
                if (_canSynchronize != value)
                {
                    _canSynchronize = value;
                    this.OnPropertyChanged(nameof(ConnectionState));
                    this.OnPropertyChanged(nameof(CanSend));
                    this.OnPropertyChanged(nameof(CanSynchronize));
                }
            }
        }
        public Pipette Pipette
        {
            get
            {
                return _pipette;
            }
            set
            {
                // An equal value returns early, so views get no redundant notifications.
                // PipetteName is raised because it is derived from Pipette.
                if (Equals(this._pipette, value))
                {
                    return;
                }
                this._pipette = value;
                this.OnPropertyChanged(nameof(PipetteName));
                this.OnPropertyChanged(nameof(Pipette));
            }
        }

        public string PipetteName
        {
            get
            {
                // An empty string when no library pipette matched the device.
                return Pipette?.DisplayText ?? "";
            }
        }

        public ICommand SendToPipetteCommand
        {
            get
            {
                return this._sendToPipetteCommand;
            }
            set
            {
                if (Equals(this._sendToPipetteCommand, value))
                {
                    return;
                }
                this._sendToPipetteCommand = value;
                this.OnPropertyChanged(nameof(SendToPipetteCommand));
            }
        }

        public SerialDevice SerialDevice
        {
            get
            {
                return _serialDevice;
            }
            set
            {
                // There is no equality check, so every assignment notifies. Event subscriptions
                // are not moved here; the constructor subscribes after assigning.
                _serialDevice = value;
                this.OnPropertyChanged(nameof(CanSend));
                this.OnPropertyChanged(nameof(CanSynchronize));
                this.OnPropertyChanged(nameof(SerialDevice));
            }
        }

        public ICommand SynchronizeCommand
        {
            get
            {
                return this._synchronizeCommand;
            }
            set
            {
                if (Equals(this._synchronizeCommand, value))
                {
                    return;
                }
                this._synchronizeCommand = value;
                this.OnPropertyChanged(nameof(SynchronizeCommand));
            }
        }

        public bool IsDeviceBusy
        {
            get
            {
                return _isDeviceBusy;
            }
            set
            {
                // Only a real change notifies. Any change also stops the one-shot timer, so
                // setting busy again cancels a pending delayed clear.
                if (_isDeviceBusy != value)
                {
                    _isDeviceBusy = value;
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(CanSynchronize));
                    OnPropertyChanged(nameof(IsDeviceBusy));
                    _isBusyToggleDelay.Stop();
                }
            }
        }
        public ConnectionState ConnectionState 
        {
            get
            {
                return this._connectionState;
            }
            // Always notifies, even when the value is unchanged, so dependent bindings re-read
            // CanSend and CanSynchronize on every recompute.
            private set 
            {
                this._connectionState = value;
                this.OnPropertyChanged(nameof(CanSend));
                this.OnPropertyChanged(nameof(CanSynchronize));
                this.OnPropertyChanged(nameof(ConnectionState));
            }
        }
        /// <summary>
        /// Both constructors call this, so each instance attaches the Elapsed handler once.
        /// </summary>
        private void InitializeActions()
        {
            _isBusyToggleDelay.Elapsed += (o, e) =>
            {
                // The flag is cleared before the state is recomputed. DetermineStatus reads
                // IsDeviceBusy and would still return Synchronizing (unless the device is Writing)
                // if the flag were set.
                this.IsDeviceBusy = false;
                this.ConnectionState = this.DetermineStatus();
            };
        }

        /// <summary>
        /// Detaches this instance's three handlers from the current device. Removing a handler that
        /// was never attached does nothing.
        /// </summary>
        public void ClearEvents()
        {
            this.SerialDevice.OnAnswer -= SerialDevice_OnAnswer;
            this.SerialDevice.OnError -= SerialDevice_OnError;
            this.SerialDevice.NoLongerBusy -= SerialDevice_NoLongerBusy;
        }
        #region overrides
        /// <summary>
        /// Two wrappers are equal when their devices are equal by Equals and their Pipette values
        /// are equal by ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SerialDeviceWrapper wrapper)
            {
                return Equals(SerialDevice, wrapper.SerialDevice)
                    && Pipette == wrapper.Pipette;
            }
            return false;
        }
        /// <summary>
        /// Combines the same two members Equals compares, using multiply-add, so equal wrappers
        /// hash alike. Both members are settable, so changing them while a wrapper sits in a hash
        /// set changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1322053429;
            hashCode = hashCode * -1521134295 + EqualityComparer<Pipette>.Default.GetHashCode(Pipette);
            hashCode = hashCode * -1521134295 + EqualityComparer<SerialDevice>.Default.GetHashCode(SerialDevice);
            return hashCode;
        }
        #endregion

        /// <summary>
        /// Fire-and-forget: the caller returns at the first await, before the slot is checked.
        /// Exceptions thrown by the action never reach the caller.
        /// </summary>
        private async void InvokeCommand(System.Action action, string actionCommand = "")
        {
            await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(50);
                // The slot is checked and claimed in one atomic step. Only the first caller to
                // see an empty slot stores its action; later callers fall through to the log below.
                if (System.Threading.Interlocked.CompareExchange(ref _waitingCommand, actionCommand, null) == null)
                {
                    // Busy is set before parking. The NoLongerBusy handler runs a parked action
                    // only while IsDeviceBusy is true.
                    this.IsDeviceBusy = true;
                    // The name claims the slot before the action is stored. A NoLongerBusy event
                    // in that gap finds no action, RunWaitingAction does nothing, and the action
                    // waits for the next idle signal.
                    _waitingAction = action;
                    // An idle device runs the action at once. A busy device keeps it parked until
                    // SerialDevice_NoLongerBusy sees the device idle.
                    if (this.SerialDevice.IsBusy is false)
                    {
                        // The action runs synchronously on this pool thread, so a blocking action
                        // such as the file write holds the thread until it finishes.
                        RunWaitingAction();
                    }
                    else
                    {
                        // Sets the busy flag again if another thread cleared it after it was set
                        // above. Without it, NoLongerBusy would ignore the parked action.
                        if (this.IsDeviceBusy is false)
                        {
                            this.IsDeviceBusy = true;
                        }
                        Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_CommandOnHold, nameof(InvokeCommand),
                                     $"{nameof(SerialDeviceWrapper)}.cs", 286,
                                     SerialDevice.Portname ?? "", actionCommand ?? "");
                    }

                    // Recomputes the shown state after claiming the slot. With busy set, it
                    // normally shows Synchronizing unless the device is Writing.
                    this.ConnectionState = this.DetermineStatus();
                    return;
                }
                // The slot was already taken, so this action is dropped and only logged. The
                // caller gets no signal. For example, a second program-list request while a write
                // is parked is discarded.
                Logger.Write(LogLevel.Debug, LogMessage.COMMUNICATION_IsBusy, nameof(InvokeCommand),
                             $"{nameof(SerialDeviceWrapper)}.cs", 294,
                             SerialDevice.Portname??"", actionCommand ?? "");
                return;
            });
        }

        /// <summary>
        /// Takes the parked action out of the slot before it runs, so it runs only once, and frees
        /// the slot after it returns. Without a parked action (another caller took it), nothing
        /// happens.
        /// </summary>
        private void RunWaitingAction()
        {
            var waitingAction = System.Threading.Interlocked.Exchange(ref _waitingAction, null);
            if (waitingAction != null)
            {
                waitingAction.Invoke();
                _waitingCommand = null;
            }
        }

        /// <summary>
        /// Runs from the send command, which guarantees an open config. It handles unsaved changes,
        /// picks the program name, confirms an overwrite, serializes the config, and hands the
        /// write to the command slot.
        /// </summary>
        public async void SendToPipette(object obj)
        {
            if (Globals.Instance.CurrentConfig.UnsavedChanges())
            {
                // The identifier changes before the save prompt appears, so it has already changed
                // even when the prompt cancels the send.
                Globals.Instance.CurrentConfig.ChangeUniqueIdentifier();
                // A true result from the prompt means the send is cancelled, and nothing else
                // changes.
                if (await Globals.Instance.AskSaveCancel())
                {
                    return;
                }
            }
            // Busy and Writing are shown from here on. Any later early exit must reset them, as
            // the overwrite refusal below does.
            this.IsDeviceBusy = true;
            this.ConnectionState = ConnectionState.Writing;


            string programName = null;
            if (string.IsNullOrWhiteSpace(Globals.Instance.CurrentConfig.DisplayNameOnPipette))
            {
                // A blank name takes the first 15 characters of the file name. For example,
                // "MyLongProgramFileName" becomes "MyLongProgramFi". If FilePath or Filename is
                // null, the null-conditional chain skips Substring and the literal default is
                // used.
                Globals.Instance.CurrentConfig.DisplayNameOnPipette = Globals.Instance.CurrentConfig?.FilePath?.Filename?.Substring(0, Math.Min(15, Globals.Instance.CurrentConfig.FilePath.Filename.Length)) ?? "VIALABprogram1"; 
            }
            // The device name is limited to 15 characters. A longer display name is cut only for
            // the file name and stays whole in the config.
            if (Globals.Instance.CurrentConfig.DisplayNameOnPipette.Length > 15)
            {
                programName = Globals.Instance.CurrentConfig.DisplayNameOnPipette.Substring(0, 15);
            }
            else
            {
                programName = Globals.Instance.CurrentConfig.DisplayNameOnPipette;
            }
                
            // The slot is always 0, and "d2" pads it to two digits. A program name "Assay1" gives
            // the file "Assay1.00.p_app".
            var programSlot = 0;
            var filename = $"{programName}.{programSlot.ToString("d2")}.p_app";
            // If a stored program already has this exact file name, the user must confirm
            // replacing it.
            if (this.SerialDevice.StoredPrograms.Any(i => { return i.MetaData.name.Equals(filename); }))
            {
                var overwriteDialog = new RadConfirmExtended("Common_PipetteOverride_Header", "Common_PipetteOverride_Content", DialogButtons.Yes | DialogButtons.No, true);
                overwriteDialog.ShowDialogExtended(null);
                // A No answer or a closed dialog (null result) counts as refusal. Busy is then
                // cleared and the state recomputed, so the UI leaves Writing.
                if (!(overwriteDialog.DialogResult ?? false))
                {
                    this.IsDeviceBusy = false;
                    this.UpdateConnectionState();
                    return;
                }
            }
            try
            {
                // create binary from config
                var data = new byte[] { };
                // The whole program is serialized into memory first, so a conversion failure
                // throws before anything is sent.
                using (var memStream = new MemoryStream())
                {
                    var writer = new BinaryConverter(Globals.Instance.CurrentConfig, memStream);
                    writer.WriteBinaryFile();
                    data = memStream.ToArray();
                }
                var message = ControlExtensions.GetLocalizedString("Download_SavingProgramToPipette", null, null);
                // The localized text carries a {0} placeholder that receives the shortened program
                // name.
                message = message
                                 .Replace("{0}", programName);
                Globals.Instance.Notify(message, TimeSpan.FromSeconds(5));
                // The write runs on a pool thread through InvokeCommand. If the slot is taken,
                // this write is dropped and only logged.
                this.InvokeCommand(() => {
                    var task = this.SerialDevice.WriteFile(filename, data);
                    // Wait blocks the pool thread until the device write completes. A non-empty
                    // result string is treated as an error key and shown to the user.
                    task.Wait();
                    if (!string.IsNullOrWhiteSpace(task.Result))
                    {
                        Globals.Instance.ShowError(this, new ErrorKeyEventArgs(task.Result, true));
                    }
                }, $"{nameof(SerialDevice)}.{nameof(SerialDevice.WriteFile)}");
            }
            catch (Exception ex)
            {
                // Catches failures in serialization, localization and scheduling only. The write
                // itself runs later inside InvokeCommand's task, outside this try.
                this.IsDeviceBusy = false;
                this.ConnectionState = ConnectionState.Error;
                Logger.Exception(ex, LogMessage.COMMUNICATION_SendingFileFailed);
                Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Download_ErrorWritingFile", true));
            }
        }

        /// <summary>
        /// Shows Synchronizing and queues a device-side sync of the loaded stored program whose
        /// UUID matches the open config. If no such program exists, nothing is queued and the state
        /// stays Synchronizing until the next recompute.
        /// </summary>
        public void SynchronizePipette(object obj)
        {
            var currentConfig = Globals.Instance.CurrentConfig;
            this.ConnectionState = ConnectionState.Synchronizing;
            if (currentConfig != null)
            {
                // Only programs whose header has been loaded take part, and they are matched by
                // the config's unique identifier.
                var program = this.SerialDevice.StoredPrograms.FirstOrDefault(p => p.Header.Loaded && p.Header.UUID == currentConfig.UniqueIdentifier);
                if (program != null)
                {
                    InvokeCommand(() =>
                    {
                        this.SerialDevice.SynchronizeFile(program);
                    }, "Synchronizing");
                }
            }
            else
            {
                // Without an open config there is nothing to match, so Error is shown.
                this.ConnectionState = ConnectionState.Error;
            }
        }

        /// <summary>
        /// Lets other code in the assembly force a recompute, for example after the overwrite
        /// dialog was declined.
        /// </summary>
        internal void UpdateConnectionState()
        {
            this.ConnectionState = this.DetermineStatus();
        }
        /// <summary>
        /// Copies deck offsets and adjusted start heights from a program read back from the device
        /// into config. It is called on the UI thread. Device data is keyed by the step's position
        /// in the file's step table, which leaves out program-only steps, so steps must be in the
        /// same order as in the program that was sent.
        /// </summary>
        private void SynchronizeProgramFile(ProgramDataContainer programData, AssistConfig config)
        {
            // Existing offsets are reused or an empty list is created. Matching entries are
            // changed in place, and the list is written back below.
            var levelOffsets = config.GlobalParameters.GetValue<List<SectionOffsetElement>>(StepAttributeValueTypes.SectionOffsets) ?? new List<SectionOffsetElement>();
            for (int i = 0; i < programData.Deck_Count; i++)
            {
                // Each device deck entry is matched to the first config section in list order that
                // has content and whose name starts with the device section's text.
                var sectionName = programData.Deck_Section[i];
                var deckSection = config.Deck.Sections.FirstOrDefault(s => s.Content != null && s.Name.StartsWith(sectionName.ToString()));
                // IndexOf returns -1 when no section matched, and that device entry is skipped.
                var sectionIndex = config.Deck.Sections.IndexOf(deckSection);
                if(sectionIndex >= 0)
                {
                    // One offset element per section index. A missing one is created, so later
                    // reads find it.
                    var levelOffsetElement = levelOffsets.FirstOrDefault(element => element.Section == sectionIndex);
                    if(levelOffsetElement == null)
                    {
                        levelOffsetElement = new SectionOffsetElement();
                        levelOffsetElement.Section = sectionIndex;
                        levelOffsets.Add(levelOffsetElement);
                    }
                    levelOffsetElement.X = programData.Deck_Offset_X[i];
                    levelOffsetElement.Y = programData.Deck_Offset_Y[i];
                    levelOffsetElement.Z = programData.Deck_Offset_Z[i];
                }
            }
            // The list is always written back, even if no deck entry matched.
            config.GlobalParameters.SetValue(StepAttributeValueTypes.SectionOffsets, levelOffsets);

            foreach (var step in config.Steps)
            {
                // The device indexes steps by their position among real program steps. Only steps
                // typed below ExternalStepMarker, or LegacyMarker itself, are counted before this
                // one. For example, with [Transfer, external step, Mix], the Mix step gets index
                // 1.
                var stepIndex = config.Steps.TakeWhile(s => s != step).Count(s => s.Type < StepTypes.ExternalStepMarker || s.Type == StepTypes.LegacyMarker);
                switch (step.Type)
                {
                    // Only these pipetting step types carry start heights. Every other step type
                    // is left unchanged.
                    case StepTypes.RepeatDispense:
                    case StepTypes.MultiAspirate:
                    case StepTypes.Dilute:
                    case StepTypes.Transfer:
                    case StepTypes.Mix:
                        {
                            // Each of the four groups can be null for a given step type. Each is
                            // handled separately below.
                            var pipettingSource   = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
                            var pipettingDispense = step.GetValueGroup(StepAttributeGroupTypes.Dispense);
                            var mixSource         = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
                            var mixTarget         = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);

                            if (pipettingSource != null)
                            {
                                // Aspiration heights from the device are applied only if data
                                // exists for this step index, and never to Mix steps.
                                if ((programData.Step_Pipetting_AspirationStartHeight?.ContainsKey(stepIndex) is true)
                                    && step.Type != StepTypes.Mix)
                                {
                                    var vals = programData.Step_Pipetting_AspirationStartHeight[stepIndex];
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: $"{stepIndex} {pipettingSource.TypeText} " +
                                                                    $"- {StepAttributeValueTypes.Heights} " +
                                                                    $"AspValues From Pipette " +
                                                                    $"Anzahl: {vals.Length} " +
                                                                    $"Values: {vals.ToList().ToListString()}");
                                    // The current height elements, initialized by the helper,
                                    // receive the device values index by index.
                                    var heightElements = HeightCalculationHelper.GetAndInitHeightValues(step, pipettingSource, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 480, $"{stepIndex}", $"{pipettingSource.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    // The allowed range for this group in config units. Device
                                    // values are multiplied by 10 to reach those units.
                                    var (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, pipettingSource, config);
                                    if (vals.Any())
                                    {
                                        // If the lowest device value falls below the allowed
                                        // minimum, the source well-bottom distance is lowered and
                                        // the range fetched again, so the clamp below uses the
                                        // updated bounds.
                                        var minPipValue = vals.Min() * 10;

                                        if (minPipValue < minHeight)
                                        {
                                            SerialDeviceWrapper.UpdateSaftyDistance(config, step, pipettingSource, StepAttributeGroupTypes.Source, minPipValue);
                                            (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, pipettingSource, config);
                                        }
                                        Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: string.Format("{0} {1} - {2} " +
                                                        "Grenzwerte Min {3} Max {4}", stepIndex.ToString(), pipettingSource.TypeText,
                                                        StepAttributeValueTypes.Heights.ToString(), minHeight, maxHeight));

                                        // Device values beyond the number of height elements are
                                        // ignored.
                                        for (int index = 0; index < vals.Length; index++)
                                        {
                                            if (heightElements.Count > index)
                                            {
                                                // Clamps the scaled value into the range. With min
                                                // 50 and max 300, a device value of 40 becomes 400
                                                // and is stored as 300, while 7 becomes 70 and is
                                                // kept.
                                                heightElements[index].StartHeight = Math.Max(minHeight, Math.Min(maxHeight, vals[index] * 10));
                                            }
                                        }
                                    }
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 480, $"{stepIndex}", $"{pipettingSource.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    // The changed elements are stored back on the group, so the
                                    // config holds the new heights.
                                    pipettingSource.SetValue(StepAttributeValueTypes.Heights, heightElements);
                                }
                            }
                            if (pipettingDispense != null)
                            {
                                // Dispense follows the aspiration pattern. It uses the disperse
                                // start heights and adjusts the Target group's well-bottom
                                // distance.
                                if ((programData.Step_Pipetting_DisperseStartHeight?.ContainsKey(stepIndex) is true) 
                                    && step.Type != StepTypes.Mix)
                                {
                                    var vals = programData.Step_Pipetting_DisperseStartHeight[stepIndex];
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: $"{stepIndex} {pipettingSource.TypeText} " +
                                                                    $"- {StepAttributeValueTypes.Heights} " +
                                                                    $"DispValues From Pipette " +
                                                                    $"Anzahl: {vals.Length} " +
                                                                    $"Values: {vals.ToList().ToListString()}");
                                    var heightElements = HeightCalculationHelper.GetAndInitHeightValues(step, pipettingDispense, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 480, $"{stepIndex}", $"{pipettingSource.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    var (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, pipettingDispense, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: string.Format("{0} {1} - {2} " +
                                                    "Grenzwerte Min {3} Max {4}", stepIndex.ToString(), pipettingSource.TypeText,
                                                    StepAttributeValueTypes.Heights.ToString(), minHeight, maxHeight));
                                    if (vals.Any())
                                    {
                                        var minPipValue = vals.Min() * 10;

                                        if (minPipValue < minHeight)
                                        {
                                            SerialDeviceWrapper.UpdateSaftyDistance(config, step, pipettingDispense, StepAttributeGroupTypes.Target, minPipValue);
                                            (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, pipettingDispense, config);
                                        }
                                        // As with aspiration, extra device values are ignored and
                                        // each value is scaled by 10 and clamped into the
                                        // recomputed range.
                                        for (int index = 0; index < vals.Length; index++)
                                        {
                                            if (heightElements.Count > index)
                                            {
                                                heightElements[index].StartHeight = Math.Max(minHeight, Math.Min(maxHeight, vals[index] * 10));
                                            }
                                        }
                                    }
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 498, $"{stepIndex}", $"{pipettingDispense.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    pipettingDispense.SetValue(StepAttributeValueTypes.Heights, heightElements);
                                }
                            }
                            if (mixSource != null)
                            {
                                // Mix heights apply only when source mixing is active. Unlike the
                                // pipetting groups, Mix steps are included.
                                if ((programData.Step_Mix_SourceStartHeight?.ContainsKey(stepIndex) is true) 
                                    && (mixSource.GetValue<bool>(StepAttributeValueTypes.MixActive) is true))
                                {
                                    var vals = programData.Step_Mix_SourceStartHeight[stepIndex];
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: $"{stepIndex} {pipettingSource.TypeText} " +
                                                                    $"- {StepAttributeValueTypes.Heights} " +
                                                                    $"SourceMixValues From Pipette " +
                                                                    $"Anzahl: {vals.Length} " +
                                                                    $"Values: {vals.ToList().ToListString()}");
                                    var heightElements = HeightCalculationHelper.GetAndInitHeightValues(step, mixSource, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 480, $"{stepIndex}", $"{pipettingSource.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    var (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, mixSource, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: string.Format("{0} {1} - {2} " +
                                                    "Grenzwerte Min {3} Max {4}", stepIndex.ToString(), pipettingSource.TypeText,
                                                    StepAttributeValueTypes.Heights.ToString(), minHeight, maxHeight));
                                    if (vals.Any())
                                    {
                                        var minPipValue = vals.Min() * 10;

                                        if (minPipValue < minHeight)
                                        {
                                            SerialDeviceWrapper.UpdateSaftyDistance(config, step, pipettingSource, StepAttributeGroupTypes.Source, minPipValue);
                                            (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, mixSource, config);
                                        }

                                        for (int index = 0; index < vals.Length; index++)
                                        {
                                            if (heightElements.Count > index)
                                            {
                                                heightElements[index].StartHeight = Math.Max(minHeight, Math.Min(maxHeight, vals[index] * 10));
                                            }
                                        }
                                    }
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 520, $"{stepIndex}", $"{mixSource.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    mixSource.SetValue(StepAttributeValueTypes.Heights, heightElements);
                                }
                            }
                            if (mixTarget != null)
                            {
                                // Target mix heights likewise need device data for this step index
                                // and an active target mix.
                                if ((programData.Step_Mix_TargetStartHeight?.ContainsKey(stepIndex) is true) 
                                    && (mixTarget.GetValue<bool>(StepAttributeValueTypes.MixActive) is true))
                                {
                                    var vals = programData.Step_Mix_TargetStartHeight[stepIndex];
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: $"{stepIndex} {mixTarget.TypeText} " +
                                                                    $"- {StepAttributeValueTypes.Heights} " +
                                                                    $"TargetMixValues From Pipette " +
                                                                    $"Anzahl: {vals.Length} " +
                                                                    $"Values: {vals.ToList().ToListString()}");
                                    var heightElements = HeightCalculationHelper.GetAndInitHeightValues(step, mixTarget, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 480, $"{stepIndex}", $"{mixTarget.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    var (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, mixTarget, config);
                                    Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, formatParameter: string.Format("{0} {1} - {2} " +
                                                    "Grenzwerte Min {3} Max {4}", stepIndex.ToString(), mixTarget.TypeText,
                                                    StepAttributeValueTypes.Heights.ToString(), minHeight, maxHeight));
                                    if (vals.Any())
                                    {
                                        var minPipValue = vals.Min() * 10;

                                        if (minPipValue < minHeight)
                                        {
                                            SerialDeviceWrapper.UpdateSaftyDistance(config, step, pipettingDispense, StepAttributeGroupTypes.Target, minPipValue);
                                            (minHeight, maxHeight) = HeightCalculationHelper.GetElementRange(step, mixTarget, config);
                                        }

                                        // The clamp uses the target-mix range, which is fetched
                                        // again after a well-bottom update.
                                        for (int index = 0; index < vals.Length; index++)
                                        {
                                            if (heightElements.Count > index)
                                            {
                                                heightElements[index].StartHeight = Math.Max(minHeight, Math.Min(maxHeight, vals[index] * 10));
                                            }
                                        }
                                    }
                                    Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_SynchronizingValue, nameof(SynchronizeProgramFile), "", 498, $"{stepIndex}", $"{mixTarget.TypeText} - {StepAttributeValueTypes.Heights}", $"{heightElements.ToListString()}");

                                    mixTarget.SetValue(StepAttributeValueTypes.Heights, heightElements);
                                }
                            }
                            // After all groups are updated, the step's derived heights are
                            // recalculated from the new start heights.
                            HeightCalculationHelper.CalculateStepHeights(step, config, StepAttributeValueTypes.Heights);
                            break;
                        }
                    default: break;
                }
            }
        }

        /// <summary>
        /// The group argument chooses the deck section. The computed distance is stored on
        /// heightGroup. Height is labware height minus well depth plus section depth, with missing
        /// parts counted as 0. For example, 100 − 80 + 10 = 30, so a minPipValue of 45 stores 15
        /// and a minPipValue of 20 stores 0.
        /// </summary>
        private static void UpdateSaftyDistance(AssistConfig config, Step step, StepAttributeGroup heightGroup, StepAttributeGroupTypes group, int minPipValue)
        {
            var pipettingSource = step.GetValueGroup(group);
            var section = config.Deck.GetConfigDeckSection(pipettingSource);
            // Without a deck section for the group, nothing is stored and the existing distance
            // stays.
            if (section != null)
            {
                int height = (section?.Content?.Measurements?.HeightMM ?? 0) 
                             - (section?.Content?.Wells?.Depth ?? 0)
                             + (section?.Depth ?? 0);

                var safeDist = minPipValue - height;
                // Negative distances are floored at zero, so the stored value is never below 0.
                if (safeDist <= 0)
                {
                    safeDist = 0;
                }
                heightGroup.SetValue(StepAttributeValueTypes.WellBottomMinHeight, safeDist);
            }
        }

        #region events
        /// <summary>
        /// Runs on whatever thread raises the device event. UI and config work is marshaled to the
        /// Dispatcher. Each break leaves only the switch, so the state recompute at the end runs
        /// for every answer.
        /// </summary>
        private void SerialDevice_OnAnswer(object sender, OnAnswerReceivedEventArgs args)
        {
            switch (args.Command)
            {
                // An info answer continues the chain: the program list is requested if not yet
                // loaded, then the pipette is refreshed and compatibility checked against the
                // config's pipette and the application version.
                case Command_GetInfo _:
                    if (this.SerialDevice != null)
                    {
                        if (this.SerialDevice.LoadedProgramList is false)
                        {
                            // Busy is set before queuing so the idle handler can run the parked
                            // request.
                            this.IsDeviceBusy = true;
                            this.InvokeCommand(() => 
                                this.SerialDevice.RequestProgramList(),
                                $"{nameof(SerialDevice)}.{nameof(SerialDevice.RequestProgramList)}");
                        }
                        this.Pipette = PipetteConverter.ConvertPipette(this.SerialDevice.ModelNumber, Globals.Instance.Library.Pipettes);
                        this.SerialDevice.CheckCompatibility(
                                      PipetteConverter.ConvertPipette(Globals.Instance.CurrentConfig?.Pipette),
                                      Assembly.GetExecutingAssembly().GetName().Version);
                    }
                    else
                    {
                        Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ErrorSerialDeviceNull, $"{nameof(SerialDevice_OnAnswer)}", "ASSIST_Plus/Utils/SerialDeviceWrapper");
                    }
                    break;
                case Command_Fileaccess_Write _:
                    // BeginInvoke returns at once. The notice and status change happen on the UI
                    // thread, and the program list refresh is queued without waiting for them.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Globals.Instance.Notify(ControlExtensions.GetLocalizedString("Download_SavingComplete", null, null), TimeSpan.FromSeconds(5));
                        Globals.Instance.CurrentConfig.OverrideCurrentStatus(Logic.Enums.ChangeStatus.Sync);
                    }));
                    // Reloading the list shows the new file and starts the read chain again, which
                    // then re-evaluates CanSynchronize.
                    this.InvokeCommand(() =>
                    {
                        this.SerialDevice.RequestProgramList();
                    }, $"{nameof(SerialDevice)}.{nameof(SerialDevice.RequestProgramList)}");
                    break;
                case Command_Readfile _:
                    // A read answer has two meanings. While the device is in Synchronizing it
                    // is the read asked for by SynchronizePipette and its data is applied to the
                    // open program. Otherwise it only decides whether synchronizing is offered.
                    if (this.SerialDevice != null)
                    {
                        // Tests the device's own state, not the wrapper's ConnectionState.
                        if (this.SerialDevice.ConnectionState == ConnectionState.Synchronizing)
                        {
                            var programs = this.SerialDevice.StoredPrograms;
                            // Without stored programs there is nothing to apply, and the answer is
                            // ignored.
                            if ((programs?.Count ?? 0) <= 0)
                            {

                                break;
                            }

                            // The program to apply is the loaded one whose UUID equals the open
                            // config's identifier.
                            var synchronizedProgram = programs.FirstOrDefault(p => p.Header.Loaded
                                                                                && p.Header.UUID == Globals.Instance.CurrentConfig.UniqueIdentifier);

                            if (synchronizedProgram == null)
                            {
                                break;
                            }
                            // The raw file is parsed into ProgramData here, on the answering
                            // thread, before the UI thread uses it.
                            ProgramFileConverter.ReadProgramFile(synchronizedProgram, false);
                            // Invoke waits for the UI thread, so the config is changed there
                            // before the final recompute runs.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.SynchronizeProgramFile(synchronizedProgram.ProgramData, Globals.Instance.CurrentConfig);
                                Globals.Instance.CurrentConfig.OverrideCurrentStatus(Logic.Enums.ChangeStatus.Sync);
                                Globals.Instance.Notify(ControlExtensions.GetLocalizedString("Download_SynchronizedSuccessfully", null, null), new TimeSpan(0, 0, 5));
                            });
                            break;
                        }
                        // Outside synchronizing, CanSynchronize becomes true only if a loaded
                        // stored program has the config's UUID. In every other case, including an
                        // empty list, it is reset to false.
                        var canSynchronize = false;
                        var programs1 = this.SerialDevice.StoredPrograms;
                        if ((programs1?.Count ?? 0) > 0)
                        {
                            foreach (var program in programs1)
                            {
                                if (program.Header.Loaded)
                                {
                                    if (program.Header.UUID == Globals.Instance.CurrentConfig.UniqueIdentifier)
                                    {
                                        canSynchronize = true;
                                        Logger.Write(LogLevel.Info, LogMessage.COMMUNICATION_CanSynchronize, $"{nameof(SerialDevice_OnAnswer)}",
                                            $"{nameof(SerialDeviceWrapper)}.cs", 733, $"{program.ProgramName??""}");
                                        break;
                                    }
                                }
                            }
                        }
                        this.CanSynchronize = canSynchronize;
                        break;
                    }
                    else
                    {
                        Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ErrorSerialDeviceNull,
                            $"{nameof(SerialDevice_OnAnswer)}", $"{nameof(SerialDeviceWrapper)}.cs", 746);
                    }

                    break;
                // A list answer queues a read for each stored program whose name equals the
                // config's display name. Each read uses its own InvokeCommand call, and a call
                // that finds the slot taken is dropped with a log entry.
                case Command_Fileaccess_ListCustomAssistPlus _:
                    if (this.SerialDevice != null)
                    {
                        for (int i = 0; i < (this.SerialDevice.StoredPrograms?.Count ?? 0); i++)
                        {
                            if (this.SerialDevice.StoredPrograms[i].ProgramName == Globals.Instance.CurrentConfig?.DisplayNameOnPipette)
                            {
                                // A per-iteration copy is needed because the lambda would
                                // otherwise capture the loop variable shared by every iteration.
                                var index = i;
                                this.InvokeCommand(() => this.SerialDevice.ReadFile(this.SerialDevice.StoredPrograms[index].MetaData.name));
                            }
                        }
                        Logger.Write(LogLevel.Trace, LogMessage.COMMUNICATION_ReceivedProgramList, $"{nameof(SerialDevice_OnAnswer)}", 
                            $"{nameof(SerialDeviceWrapper)}.cs", 770, $"{this.SerialDevice?.StoredPrograms?.Count??-1}" ?? "");
                    }
                    else
                    {
                        Logger.Write(LogLevel.Warning, LogMessage.COMMUNICATION_ErrorSerialDeviceNull,
                            $"{nameof(SerialDevice_OnAnswer)}", $"{nameof(SerialDeviceWrapper)}.cs", 774);
                    }
                    break;
            }
            // Every answer ends in a recompute, so status changes made by the device show up in
            // the wrapper.
            this.ConnectionState = this.DetermineStatus();
        }
        private void SerialDevice_OnError(object sender, OnErrorDetectedEventArgs args)
        {
            // An error shows Error until the next answer or timer recompute replaces it.
            this.ConnectionState = ConnectionState.Error;
        }

        /// <summary>
        /// Acts only while the wrapper is busy. A parked command runs once the device really is
        /// idle. Otherwise the one-shot timer clears busy after the delay.
        /// </summary>
        private void SerialDevice_NoLongerBusy(object sender, EventArgs e)
        {
            if (IsDeviceBusy)
            {
                if (_waitingCommand != null)
                {
                    if (!SerialDevice.IsBusy)
                    {
                        RunWaitingAction();
                    }
                }
                else 
                {
                    // A running timer is not restarted, so the delay counts from the first idle
                    // signal after busy was set.
                    if(_isBusyToggleDelay.Enabled is false)
                    {
                        this._isBusyToggleDelay.Start();
                    }
                }
            }
        }
        #endregion events
        /// <summary>
        /// The order of checks sets precedence: NotConnected first, then incompatibility, then the
        /// busy flag, then the device's own state. A busy wrapper shows Synchronizing unless the
        /// device is Writing, so a running write keeps its own state.
        /// </summary>
        private ConnectionState DetermineStatus()
        {
            if (this.SerialDevice is null || this.SerialDevice.ConnectionState == ConnectionState.NotConnected)
            {
                return ConnectionState.NotConnected;
            }

            // Compatibility is checked again before reporting, because the open config's pipette
            // may have changed since the last check.
            if(!this.SerialDevice.DeviceIsCompatible)
            {
                this.SerialDevice.CheckCompatibility(PipetteConverter.ConvertPipette(Globals.Instance.CurrentConfig?.Pipette), 
                                                     Assembly.GetExecutingAssembly().GetName().Version);

                if (!this.SerialDevice.DeviceIsCompatible)
                {
                    // Still incompatible: the device's own state is returned, and the busy flag is
                    // not checked.
                    return this.SerialDevice.ConnectionState;
                }
            }
            if (IsDeviceBusy && this.SerialDevice.ConnectionState != ConnectionState.Writing)
            {
                return ConnectionState.Synchronizing;
            }
            return this.SerialDevice.ConnectionState;
        }
        #region INotifyPropertyChanged

        /// <summary>
        /// Backing delegate for the custom event accessors. It is marked NonSerialized so
        /// subscribers are not serialized.
        /// </summary>
        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: delegates are immutable, so a new combined delegate is built and
            // swapped in only if no other thread changed the field. Otherwise the loop retries
            // with the value it found.
            add
            {
                var handler = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
                }
                while (handler != assumed);
            }

            // Same compare-exchange retry loop as add, using Delegate.Remove.
            remove
            {
                var handler = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reads the field once into a local, so a concurrent remove cannot null it between the
            // check and the call. Handlers run on the caller's thread, which can be the timer or
            // the device thread.
            var propertyChanged = _propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion INotifyPropertyChanged

    }
}
