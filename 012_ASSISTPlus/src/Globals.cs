using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ASSIST_Plus.Controls;
using ASSIST_Plus.Data;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Config;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Library.ConfigMigration;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Notification;
using ASSIST_Plus.Themes;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.Enums;
using ASSIST_Plus.Utility.EventArgs;
using ASSIST_Plus.Utils;
using WPFLocalizeExtension.Engine;
using AssistLibrary = ASSIST_Plus.Library.Library;

namespace ASSIST_Plus
{
    /// <summary>
    /// Zentrale Zustände des Programms: aktuelle Akte, Bibliothek, Benutzer- und Systemeinstellungen,
    /// Kommunikation, Busy-Zustand, Fehlermeldungen und Benachrichtigungen.
    /// </summary>
    public sealed class Globals : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Systemeinstellungen (Update- und Dokumentationspfade), relativ zum Arbeitsverzeichnis
        /// </summary>
        public const string SYSTEMCONFIG_FILE = @".\SystemConfig.xml";

        /// <summary>
        /// Anzeigedauer einer Benachrichtigung, wenn keine angegeben ist
        /// </summary>
        private static readonly TimeSpan DEFAULT_NOTIFICATION_DURATION = TimeSpan.FromSeconds(5);

        public static readonly CultureInfo DEFAULT_CULTURE = new CultureInfo("en-US");

        private AssistConfig _currentConfig;
        private bool _isBusy;
        private string _busyText;
        private Visibility _busyIndicatorButtonVisibility = Visibility.Collapsed;

        #endregion

        #region Constructor

        /// <summary>
        /// Ohne Seiteneffekte: Einstellungen und Bibliothek werden erst in <see cref="Initialize"/> gelesen.
        /// </summary>
        private Globals()
        {
            Library = new AssistLibrary();
        }

        public static Globals Instance { get; } = new Globals();

        #endregion

        #region Properties

        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public string AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Sprache der Oberfläche
        /// </summary>
        public CultureInfo CurrentCultureInfo => LocalizeDictionary.Instance.Culture;

        public AssistLibrary Library { get; private set; }

        public UserConfig UserConfig { get; private set; }

        public SystemConfig SystemConfig { get; private set; }

        public CommunicationManager CommunicationManager => CommunicationManager.Instance;

        /// <summary>
        /// Die geöffnete Akte; nur <see cref="SetNewAssistConfig"/> setzt sie.
        /// </summary>
        public AssistConfig CurrentConfig
        {
            get => _currentConfig;
            private set
            {
                if (ReferenceEquals(_currentConfig, value)) return;
                _currentConfig = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentAssistConfigLoaded));
                OnPropertyChanged(nameof(CurrentConfigValid));
            }
        }

        public bool CurrentAssistConfigLoaded => CurrentConfig != null;

        /// <summary>
        /// Meldungen der Statusleiste (das Hauptfenster bindet daran)
        /// </summary>
        public ObservableCollection<StatusbarItemControl> Notifications { get; } = new ObservableCollection<StatusbarItemControl>();

        /// <summary>
        /// Pipette, Tip, Deck und Schritte sind gesetzt und kein Schritt hat eine Validierungsmeldung.
        /// </summary>
        public bool CurrentConfigValid
        {
            get
            {
                AssistConfig config = CurrentConfig;
                return config?.Pipette != null && config.Tip != null && config.Deck != null &&
                       !config.Steps.IsNullOrEmpty() &&
                       config.Steps.All(s => s.StepValidation == null ||
                                             s.StepValidation.Values.All(v => v == null || v.Count == 0));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text zum Busy-Zustand (Verbindungsaufbau der Übertragung)
        /// </summary>
        public string BusyText
        {
            get => _busyText;
            set
            {
                if (string.Equals(_busyText, value, StringComparison.Ordinal)) return;
                _busyText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sichtbarkeit der Abbrechen-Schaltfläche am Busy-Indikator (Report-Erstellung)
        /// </summary>
        public Visibility BusyIndicatorButtonVisibility
        {
            get => _busyIndicatorButtonVisibility;
            set
            {
                if (_busyIndicatorButtonVisibility == value) return;
                _busyIndicatorButtonVisibility = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Liest System- und Benutzereinstellungen und die Bibliothek und richtet die Kommunikation ein.
        /// </summary>
        public void Initialize()
        {
            SystemConfig systemConfig;
            SystemConfig = FileHelper.ReadConfig(SYSTEMCONFIG_FILE, out systemConfig) ? systemConfig : new SystemConfig();

            UserConfig userConfig;
            if (DataAccess.ReadXml(UserConfig.DefaultUserConfigFile, out userConfig) && userConfig != null)
            {
                UserConfig = userConfig;
            }
            else
            {
                // Eine fehlende Datei ist der erste Start, eine unlesbare wird gemeldet
                if (File.Exists(UserConfig.DefaultUserConfigFile))
                {
                    _ = ShowError(this, new ErrorKeyEventArgs("Alert_UserConfig_Invalid", true));
                }
                UserConfig = new UserConfig();
            }
            UserConfig.ReadSampleApplications();

            Library.UserLibPath = CheckLibraryPath(UserConfig.UserLibrary, p => UserConfig.UserLibrary = p) ?? AssistLibrary.DefaultUserLibraryPath;
            Library.IxverenLibPath = CheckLibraryPath(UserConfig.IxverenLibrary, p => UserConfig.IxverenLibrary = p) ?? AssistLibrary.DefaultIxverenLibraryPath;
            Library.ErrorOccured += (s, e) => _ = ShowError(s, e);
            Library.ReadLibrary(UserConfig, false);

            // Programmlisten der Geräte werden von der Oberfläche gebunden: Änderungen im UI-Thread
            CommunicationManager.SetActions(
                (list, file) => Dispatch(() => list.Add(file)),
                (list, file) => Dispatch(() => list.Remove(file)),
                (list, index) => Dispatch(() => list.RemoveAt(index)));
            CommunicationManager.SetBusyTextAction = (key, args) =>
            {
                BusyText = key == null ? null : string.Format(key.GetLocalizedString(), args ?? new string[0]);
                IsBusy = key != null;
            };
            CommunicationManager.SetIgnorePorts(UserConfig.IgnorePortList?.Where(i => i.Item2).Select(i => i.Item1).ToList());
            CommunicationManager.LastUsedPort = UserConfig.LastUsedCOMPort;
        }

        /// <summary>
        /// Lokalisierter Text zu einem Schlüssel (für <see cref="AssistLibrary.GetLocalizedString"/>)
        /// </summary>
        public static string GetLocalizedString(string key) => key.GetLocalizedString();

        /// <summary>
        /// Ein gespeicherter Bibliothekspfad, der nicht erreichbar ist, wird aus der Konfig entfernt.
        /// </summary>
        private static string CheckLibraryPath(string path, Action<string> setPath)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            try
            {
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Warning, LogMessage.SETTINGS_Error_PathNotAccessible, formatParameter: new[] { path, ex.Message });
                setPath(null);
                return null;
            }
        }

        #endregion

        #region Assist config

        /// <summary>
        /// Legt eine neue Akte an, optional mit dem Deck einer Vorlage.
        /// </summary>
        /// <returns>true, wenn die neue Akte gesetzt wurde</returns>
        public async Task<bool> CreateNewAssistConfig(AssistConfigTemplate template)
        {
            if (await AskSaveCancel())
                return false;

            AssistConfig config = AssistConfig.CreateConfig();
            if (template?.Deck != null)
            {
                config.InsertLabwareItem(template.Deck);
            }

            SetNewAssistConfig(config, true);
            return true;
        }

        /// <summary>
        /// Öffnet eine Akte; ohne Datei wird sie im Dateidialog gewählt.
        /// </summary>
        /// <param name="file">Die Datei oder null</param>
        /// <param name="clone">Als Kopie ohne Dateipfad öffnen (Beispielanwendungen)</param>
        /// <returns>true, wenn die Akte gesetzt wurde</returns>
        public async Task<bool> OpenAssistConfig(ConfigFileItem file, bool clone)
        {
            if (file == null)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "FileExtension_Info".GetLocalizedString(),
                    InitialDirectory = UserConfig?.LastOpenDirectory ?? string.Empty
                };
                if (dialog.ShowDialog() != true)
                    return false;

                file = new ConfigFileItem(dialog.FileName);
                if (UserConfig != null)
                    UserConfig.LastOpenDirectory = file.Path;
            }

            if (await AskSaveCancel())
                return false;

            LoadConfigResult result = AssistConfig.LoadConfig(file, out AssistConfig config);
            if (result == LoadConfigResult.VersionNeedsToBeMigrated)
            {
                result = config.Migrate();
            }

            switch (result)
            {
                case LoadConfigResult.Success:
                    break;
                case LoadConfigResult.VersionIncompatible:
                    await ShowError(this, new ErrorKeyEventArgs("Alert_AssistConfig_VersionIncompatible", true));
                    return false;
                case LoadConfigResult.VersionMigrationFailed:
                    await ShowError(this, new ErrorKeyEventArgs("Alert_AssistConfig_VersionMigrationFailed", true));
                    return false;
                default:
                    await ShowError(this, new ErrorKeyEventArgs("Alert_AssistConfig_Open", true));
                    return false;
            }

            if (clone)
            {
                config = AssistConfig.Clone(config);
            }

            SetNewAssistConfig(config, false);

            if (!clone && UserConfig != null)
            {
                UserConfig.AddConfigToRecent(file);
                SaveUserConfig();
            }
            return true;
        }

        /// <summary>
        /// Speichert die Akte unter ihrem Pfad; ohne Pfad wie "Speichern unter".
        /// </summary>
        /// <returns>true, wenn gespeichert wurde</returns>
        public async Task<bool> SaveAssistConfig(object obj)
        {
            if (CurrentConfig == null)
                return false;

            if (string.IsNullOrWhiteSpace(CurrentConfig.FilePath?.FullPath))
                return await SaveAsAssistConfig(obj);

            return await SaveAssistConfigTo(CurrentConfig.FilePath.FullPath);
        }

        /// <summary>
        /// Speichert die Akte unter einem im Dateidialog gewählten Pfad.
        /// </summary>
        /// <returns>true, wenn gespeichert wurde</returns>
        public async Task<bool> SaveAsAssistConfig(object obj)
        {
            if (CurrentConfig == null)
                return false;

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "FileExtension_Info".GetLocalizedString(),
                FileName = CurrentConfig.DisplayFileName,
                InitialDirectory = UserConfig?.LastSaveDirectory ?? string.Empty
            };
            if (dialog.ShowDialog() != true)
                return false;

            if (UserConfig != null)
                UserConfig.LastSaveDirectory = Path.GetDirectoryName(dialog.FileName);

            return await SaveAssistConfigTo(dialog.FileName);
        }

        private async Task<bool> SaveAssistConfigTo(string filePath)
        {
            bool saved = await AssistConfig.SaveConfig(CurrentConfig, filePath);
            Notify((saved ? "Notify_AssistConfig_Save" : "Notify_AssistConfig_SaveFailed").GetLocalizedString(), DEFAULT_NOTIFICATION_DURATION);

            if (saved && UserConfig != null)
            {
                UserConfig.AddConfigToRecent(CurrentConfig.FilePath);
                SaveUserConfig();
            }

            CommandManager.InvalidateRequerySuggested();
            return saved;
        }

        /// <summary>
        /// Setzt die aktuelle Akte (null schließt sie): Füllstände und Validierung werden berechnet,
        /// die bisherige Akte wird freigegeben.
        /// </summary>
        /// <param name="config">Die neue Akte oder null</param>
        /// <param name="isNewConfig">Neu angelegt (noch ohne Schritte zu berechnen)</param>
        public void SetNewAssistConfig(AssistConfig config, bool isNewConfig)
        {
            AssistConfig oldConfig = CurrentConfig;

            if (config != null)
            {
                config.ValidationNeeded -= AssistConfig_ValidationNeeded;
                config.ValidationNeeded += AssistConfig_ValidationNeeded;
                config.Steps.ForEach(HookStep);
                config.EnableValidation();
            }

            CurrentConfig = config;

            if (config != null && !isNewConfig)
            {
                CalculateConfig(config);
            }

            if (oldConfig != null && !ReferenceEquals(oldConfig, config))
            {
                oldConfig.ValidationNeeded -= AssistConfig_ValidationNeeded;
                oldConfig.Dispose();
            }

            OnPropertyChanged(nameof(CurrentConfigValid));
            CommandManager.InvalidateRequerySuggested();
        }

        private void HookStep(Step step)
        {
            step.InitChangeEvents();
            step.ValidationNeeded -= Step_ValidationNeeded;
            step.ValidationNeeded += Step_ValidationNeeded;
        }

        /// <summary>
        /// Ein Wert eines Schritts hat sich geändert: verzögerte Validierung des Schritts
        /// </summary>
        private void Step_ValidationNeeded(object sender, StepValueChangedEventArgs e)
        {
            (sender as Step)?.ValidateStepTabs(e.ChangedValueType);
        }

        /// <summary>
        /// Schritte wurden hinzugefügt, verschoben oder entfernt: alle Schritte werden neu validiert
        /// </summary>
        private void AssistConfig_ValidationNeeded(object sender, EventArgs e)
        {
            if (sender is AssistConfig config && config.Steps != null)
            {
                config.Steps.ForEach(HookStep);
                config.Steps.ForEach(s => s.ValidateStepTabs());
            }
        }

        /// <summary>
        /// Füllstände aller Wells und Validierung aller Schritte
        /// </summary>
        private void CalculateConfig(AssistConfig config)
        {
            // Berechnungen ändern die Akte nicht
            config.DisableChangeTracker();
            if (config.Deck != null)
            {
                config.CalculateFillingState(true);
            }
            config.Steps.ForEach(s => s.ValidateStepTabs());
            config.EnableChangeTracker();
        }

        /// <summary>
        /// Fragt bei ungespeicherten Änderungen, ob gespeichert werden soll; "Ja" speichert.
        /// </summary>
        /// <param name="cancelable">Mit Abbrechen-Schaltfläche</param>
        /// <returns>true, wenn abgebrochen wurde (auch wenn das Speichern nicht gelang)</returns>
        public async Task<bool> AskSaveCancel(bool cancelable = true)
        {
            if (CurrentConfig == null || !CurrentConfig.UnsavedChanges())
                return false;

            DialogButtons buttons = DialogButtons.Yes | DialogButtons.No;
            if (cancelable)
                buttons |= DialogButtons.Cancle;

            var confirm = new RadConfirmExtended("Common_ConfirmSave_Header", "Common_ConfirmSave_Content", buttons, true);
            confirm.ShowDialogExtended();

            switch (confirm.DialogResult)
            {
                case true:
                    return !await SaveAssistConfig(null);
                case false:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Fragt, ob eine Materialänderung mit den beschriebenen Folgen durchgeführt werden soll.
        /// </summary>
        /// <param name="message">Beschreibung der Folgen (bereits übersetzt)</param>
        /// <returns>true bei "Ja"</returns>
        public bool AskMaterialChange(string message)
        {
            var confirm = new RadConfirmExtended("Common_ConfirmMaterialChange_Header".GetLocalizedString(), message,
                DialogButtons.Yes | DialogButtons.No, false);
            confirm.ShowDialogExtended();
            return confirm.DialogResult == true;
        }

        #endregion

        #region User config

        /// <summary>
        /// Schreibt die Benutzereinstellungen.
        /// </summary>
        public void SaveUserConfig()
        {
            if (UserConfig == null)
                return;

            if (!DataAccess.WriteXml(UserConfig, UserConfig.DefaultUserConfigFile))
            {
                Notify("Notify_Error_WriteUserConfig".GetLocalizedString(), DEFAULT_NOTIFICATION_DURATION);
            }
        }

        #endregion

        #region Errors and notifications

        /// <summary>
        /// Protokolliert einen Fehler und zeigt ihn als Meldungsfenster und/oder Benachrichtigung an.
        /// </summary>
        public Task ShowError(object sender, ErrorKeyEventArgs e)
        {
            Logger.Write(LogLevel.Error, LogMessage.COMMON_ErrorShown, formatParameter: e.ErrorTextLocKey);

            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (e.ShowAlertWindow)
                {
                    new RadConfirmExtended("RadAlert_Alert", e.ShowCustomErrorMessage ? e.ErrorTextLocKey : "RadAlert_Message",
                        DialogButtons.Ok, true).ShowDialogExtended();
                }

                if (e.ShowNotification)
                {
                    Notify(e.ErrorTextLocKey.GetLocalizedString(), e.NotificationDuration ?? DEFAULT_NOTIFICATION_DURATION);
                }
            }).Task;
        }

        /// <summary>
        /// Zeigt eine Meldung für die angegebene Dauer in der Statusleiste.
        /// </summary>
        public void Notify(string text, TimeSpan duration)
        {
            Dispatch(() => Notify(new TextNotification(text), duration));
        }

        /// <summary>
        /// Zeigt eine Benachrichtigung für die angegebene Dauer in der Statusleiste.
        /// </summary>
        public void Notify(INotificationItem notification, TimeSpan duration)
        {
            Dispatch(() =>
            {
                var item = new StatusbarItemControl(notification);
                item.DoClose += (s, e) => Notifications.Remove(item);
                Notifications.Add(item);

                var timer = new DispatcherTimer { Interval = duration };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    item.InvokeDoClose();
                };
                timer.Start();
            });
        }

        private static void Dispatch(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
                action();
            else
                Application.Current.Dispatcher.Invoke(action);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
