/*
 * Drives the main window: the constructor binds every button to a RelayCommand, the Show...
 * methods swap MainView among four lazily built views, and the Open...Backstage methods show one
 * of three backstage panels whose selected index SelectedBackstageItem routes. Opening, creating,
 * saving and closing a configuration go through the Globals singleton. A successful load ends in
 * AfterSetAssistConfig, which refreshes the main view, prepares the methods view in the background
 * and re-evaluates command states. Reports are made by an external process started behind a pipe
 * server on a worker thread, and Interface_MessageReceived answers that process's messages until
 * shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Data;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.ReportInterface.IPC;
using ASSIST_Plus.ReportInterface.Pipeline;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.Enums;
using ASSIST_Plus.Utility.EventArgs;
using ASSIST_Plus.ViewModels.BackstageContent;
using ASSIST_Plus.ViewModels.MainContent;
using ASSIST_Plus.Views;
using ASSIST_Plus.Views.BackstageContent;
using ASSIST_Plus.Views.MainContent;
using ASSIST_Plus.Utils;

namespace ASSIST_Plus.ViewModels
{
    /// <summary>
    /// Each settable property below follows one pattern: the setter returns early when the new
    /// value equals the stored one. PropertyChanged is therefore raised only for real changes, and
    /// a binding that writes back the same value causes no extra notification.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {

    #region Fields

        /// <summary>
        /// Backstage-Element, welches derzeit angezeigt ist (Akte, Bibliothek oder Einsetllungen)
        /// </summary>
        private BackstageType _openBackstageItem;
        /// <summary>
        /// Index des FileItems im Bakcstage
        /// </summary>
        private FileBackstageItemIndex _fileSelectedBackstageItem = FileBackstageItemIndex.File_Close;
        /// <summary>
        /// Index des SettingsItems im Bakcstage
        /// </summary>
        private SettingsBackstageItemIndex _settingsSelectedBackstageItem;
        #endregion

    #region Constructor

        /// <summary>
        /// Commands built with a second argument are enabled by WPF only while that predicate
        /// returns true. AfterSetAssistConfig calls CommandManager.InvalidateRequerySuggested so
        /// these predicates are read again after the configuration changes.
        /// </summary>
        public MainWindowViewModel()
        {
            CreateNewAssistConfigCommand = new RelayCommand(CreateNewAssistConfig);
            ConfigOpendCommand = new RelayCommand(OpenAssistConfig);
            CreatePDFCommand = new RelayCommand(CreateConfigAsPDF);
            CancleReportCommand = new RelayCommand(CancleCreatePDF);
            // The handler is an async lambda. The backstage is collapsed only when Globals reports
            // that saving succeeded, so a failed or abandoned save keeps it open. Both save
            // commands are enabled only while a configuration is loaded.
            SaveAssistConfigCommand = new RelayCommand(async obj =>
            {
                if (await Globals.Instance.SaveAssistConfig(obj))
                {
                    CloseBackstages();
                }
            }, AssistConfigLoaded);
            // Same flow as plain saving, but Globals.SaveAsAssistConfig is awaited instead, and
            // its false result likewise leaves the backstage as it is.
            SaveAsAssistConfigCommand = new RelayCommand(async obj =>
            {
                if (await Globals.Instance.SaveAsAssistConfig(obj))
                {
                    CloseBackstages();
                }
            }, AssistConfigLoaded);
            CloseAssistConfigCommand = new RelayCommand(CloseAssistConfig, AssistConfigLoaded);
            MaterialCommand = new RelayCommand(ShowMaterial, AssistConfigLoaded);
            // The Methods button needs more than a loaded configuration. CanShowMethods also waits
            // for the methods view model that InitViewModels builds in the background.
            MethodsCommand = new RelayCommand(ShowMethods, CanShowMethods);
            SimulationCommand = new RelayCommand(ShowSimulation, CanShowSimulation);
            // Simulation and transfer share CanShowSimulation, so both become available together
            // once the methods checks pass and the current configuration is valid.
            TransferCommand = new RelayCommand(ShowTransfer, CanShowSimulation);
            OpenFileBackstageCommand = new RelayCommand(OpenFileBackstage);
            OpenLibraryBackstageCommand = new RelayCommand(OpenLibraryBackstage);
            OpenSettingsBackstageCommand = new RelayCommand(OpenSettingsBackstage);
            OpenManualCommand = new RelayCommand(OpenManual);

            // MainView has not been assigned yet at this point, so only CurrentAssistConfigLoaded
            // decides. If a configuration is already loaded when this view model is created, the
            // material view is shown at once and the methods view is prepared in the background,
            // just as after a normal load.
            if (MainView == null && Globals.Instance.CurrentAssistConfigLoaded)
            {
                ShowMaterial(null);
                InitViewModels();
            }
        }

    #endregion Constructor
    
    #region Properties
        
        #region Window

            /// <summary>
            /// Hosting window. CloseAssistConfig calls Close on it, so it has to be assigned before
            /// that command can run.
            /// </summary>
            private Telerik.Windows.Controls.RadWindow _window;

            public Telerik.Windows.Controls.RadWindow Window
            {
                get { return _window; }
                set
                {
                    if (Equals(_window, value)) return;
                    _window = value;
                    OnPropertyChanged();
                }
            }

        #endregion Window

        #region StartupWindowOnClose

            private bool _showStartWizzardOnWindowClose;

            /// <summary>
            /// Set to true only in CloseAssistConfig, right before the window is closed. This class
            /// never reads it or resets it.
            /// </summary>
            public bool StartupWindowOnClose
            {
                get { return _showStartWizzardOnWindowClose; }
                set
                {
                    if (_showStartWizzardOnWindowClose == value) return;
                    _showStartWizzardOnWindowClose = value;
                    OnPropertyChanged();
                }
            }

        #endregion StartupWindowOnClose

        #region EventCommands

            /// <summary>
            /// Backing fields of the command properties, each filled once in the constructor.
            /// </summary>
            private ICommand _closeAssistConfigCommand;
            private ICommand _configOpendCommand;
            private ICommand _createNewAssistConfigCommand;
            private ICommand _createPDFCommand;
            private ICommand _cancleReportCommand;
            private ICommand _saveAssistConfigCommand;
            private ICommand _saveAsAssistConfigCommand;
            private ICommand _openFileBackstageCommand;
            private ICommand _openLibraryBackstageCommand;
            private ICommand _openSettingsBackstageCommand;
            private ICommand _openManualCommand;
            private ICommand _materialCommand;
            private ICommand _methodsCommand;
            private ICommand _simulationCommand;
            private ICommand _transferCommand;

            /// <summary>
            /// Ausführbarer MVVM-Befehl, um die aktuell geöffnete ASSIST_Konfiguration zu schließen
            /// </summary>
            public ICommand CloseAssistConfigCommand
            {
                get { return _closeAssistConfigCommand; }
                set
                {
                    if (Equals(_closeAssistConfigCommand, value)) return;
                    _closeAssistConfigCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Ausführbarer MVVM-Befehl, um eine vorhandenes ASSIST_Konfigurationsakte zu öffnen und zu laden
            /// </summary>
            public ICommand ConfigOpendCommand
            {
                get { return _configOpendCommand; }
                private set
                {
                    if (Equals(_configOpendCommand, value)) return;
                    _configOpendCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Ausführbarer MVVM-Befehl, um ein neuens ASSIST_Konfigurationsakte zu erstellen und zu laden
            /// </summary>
            public ICommand CreateNewAssistConfigCommand
            {
                get { return _createNewAssistConfigCommand; }
                private set
                {
                    if (Equals(_createNewAssistConfigCommand, value)) return;
                    _createNewAssistConfigCommand = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Runs CreateConfigAsPDF, which first asks for a target file and then starts report
            /// generation.
            /// </summary>
            public ICommand CreatePDFCommand
            {
                get { return _createPDFCommand; }
                private set
                {
                    if (Equals(_createPDFCommand, value)) return;
                    _createPDFCommand = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Runs CancleCreatePDF, which cancels the running report process and clears the busy
            /// state.
            /// </summary>
            public ICommand CancleReportCommand
            {
                get { return _cancleReportCommand; }
                private set
                {
                    if (Equals(_cancleReportCommand, value)) return;
                    _cancleReportCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Ausführbarer MVVM-Befehl, um die Akkte ohne nachfragen zu Überschreiben (falls es sich nicht um eine Vorlagenkonfiguration handelt
            /// </summary>
            public ICommand SaveAssistConfigCommand
            {
                get { return _saveAssistConfigCommand; }
                set
                {
                    if (Equals(_saveAssistConfigCommand, value)) return;
                    _saveAssistConfigCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Ausführbarer MVVM-Befehl, um die aktuell geöffnete Konfigurationsakte unterschiedlich zu speichern
            /// </summary>
            public ICommand SaveAsAssistConfigCommand
            {
                get { return _saveAsAssistConfigCommand; }
                set
                {
                    if (Equals(_saveAsAssistConfigCommand, value)) return;
                    _saveAsAssistConfigCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um das FileBackStage Sichtbar oder nicht Sichtabr zu machen
            /// </summary>
            public ICommand OpenFileBackstageCommand
            {
                get { return _openFileBackstageCommand; }
                set
                {
                    if (Equals(_openFileBackstageCommand, value)) return;
                    _openFileBackstageCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um das LibraryBackStage Sichtbar oder nicht Sichtabr zu machen
            /// </summary>
            public ICommand OpenLibraryBackstageCommand
            {
                get { return _openLibraryBackstageCommand; }
                set
                {
                    if (Equals(_openLibraryBackstageCommand, value)) return;
                    _openLibraryBackstageCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um das SettingsBackStage Sichtbar oder nicht Sichtabr zu machen
            /// </summary>
            public ICommand OpenSettingsBackstageCommand
            {
                get { return _openSettingsBackstageCommand; }
                set
                {
                    if (Equals(_openSettingsBackstageCommand, value)) return;
                    _openSettingsBackstageCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um Anleitung zu öffnen
            /// </summary>
            public ICommand OpenManualCommand
            {
                get { return _openManualCommand; }
                set
                {
                    if (Equals(_openManualCommand, value)) return;
                    _openManualCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um die Materalansicht aufzurufen
            /// </summary>
            public ICommand MaterialCommand
            {
                get { return _materialCommand; }
                private set
                {
                    if (Equals(_materialCommand, value)) return;
                    _materialCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um die Methodenansicht aufzurufen
            /// </summary>
            public ICommand MethodsCommand
            {
                get { return _methodsCommand; }
                private set
                {
                    if (Equals(_methodsCommand, value)) return;
                    _methodsCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um die Simulationsanisicht aufzurufen
            /// </summary>
            public ICommand SimulationCommand
            {
                get { return _simulationCommand; }
                private set
                {
                    if (Equals(_simulationCommand, value)) return;
                    _simulationCommand = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Befehl, um die Downloadansicht aufzurufen
            /// </summary>
            public ICommand TransferCommand
            {
                get { return _transferCommand; }
                private set
                {
                    if (Equals(_transferCommand, value)) return;
                    _transferCommand = value;
                    OnPropertyChanged();
                }
            }

        #endregion EventCommands

        #region Print button enabled
            private bool _printButtonEnabled;
            /// <summary>
            /// Set by OpenFileBackstage each time the file panel opens. It is true only when the
            /// current configuration is valid, and ReportMissingDataVisibility takes the opposite
            /// state.
            /// </summary>
            public bool PrintButtonEnabled
            {
                get { return _printButtonEnabled; }
                set 
                {
                    if (_printButtonEnabled == value) return;
                    _printButtonEnabled = value;
                    OnPropertyChanged();
                }
            }
        #endregion 

        #region FileBackstageItemsVisible

            /// <summary>
            /// Starts collapsed. The three backstage visibilities are always switched together by
            /// the Open...Backstage methods and CloseBackstages, so after any of those calls at
            /// most one of them is Visible.
            /// </summary>
            private Visibility _fileBackstageItemsVisible = Visibility.Collapsed;

            /// <summary>
            /// Sichtbarkeit des Backstage Elements File
            /// </summary>
            public Visibility FileBackstageItemsVisible
            {
                get { return _fileBackstageItemsVisible; }
                set
                {
                    if (_fileBackstageItemsVisible == value) return;

                    _fileBackstageItemsVisible = value;
                    OnPropertyChanged();
                }
            }

        #endregion FileBackstageItemsVisible

        #region IsBusy

            private bool _isBusy;

            /// <summary>
            /// Gibt an, ob ein Prozess gerade laufen und die Oberfläche belegt ist
            /// </summary>
            public bool IsBusy
            {
                get { return _isBusy; }
                private set
                {
                    if (_isBusy == value) return;

                    _isBusy = value;
                    OnPropertyChanged();
                }
            }

        #endregion IsBusy

        #region LibraryBackstageItemsVisible

            private Visibility _libraryBackstageItemsVisible = Visibility.Collapsed;

            /// <summary>
            /// Sichtbarkeit des Backstage Elements Bibliothek
            /// </summary>
            public Visibility LibraryBackstageItemsVisible
            {
                get { return _libraryBackstageItemsVisible; }
                set
                {
                    if (_libraryBackstageItemsVisible == value) return;

                    _libraryBackstageItemsVisible = value;
                    OnPropertyChanged();
                }
            }

        #endregion LibraryBackstageItemsVisible

        #region MainView

            /// <summary>
            /// The Show... methods assign one of the four cached views here. NotifyHeaderItems then
            /// compares this reference with each of them to set the header flags.
            /// </summary>
            private UserControl _mainView;

            /// <summary>
            /// Enthält die aktuell angezeigte Ansicht
            /// </summary>
            public UserControl MainView
            {
                get { return _mainView; }
                set
                {
                    if (_mainView == value) return;
                    _mainView = value;
                    OnPropertyChanged();
                }
            }

        #endregion MainView

        #region MaterialSelected

            /// <summary>
            /// Within this class it is written only by NotifyHeaderItems, as are MethodsSelected,
            /// SimulationSelected and TransferSelected. AfterSetAssistConfig reads it to decide
            /// whether the material view must be shown again.
            /// </summary>
            private bool _materialSelected;

            /// <summary>
            /// Signalisiert, wenn die Material-Ansicht angezeigt wird
            /// </summary>
            public bool MaterialSelected
            {
                get { return _materialSelected; }
                set
                {
                    if (_materialSelected == value) return;

                    _materialSelected = value;
                    OnPropertyChanged();
                }
            }

        #endregion MaterialSelected

        #region MethodsSelected

            private bool _methodsSelected;

            /// <summary>
            /// Signalisiert, wenn die Methoden-Ansicht angezeigt wird
            /// </summary>
            public bool MethodsSelected
            {
                get { return _methodsSelected; }
                set
                {
                    if (_methodsSelected == value) return;

                    _methodsSelected = value;
                    OnPropertyChanged();
                }
            }

        #endregion MethodsSelectedBool

        #region OpenBackstageItem

            /// <summary>
            /// There is no setter. Only the Open...Backstage methods set the field and raise the change.
            /// </summary>
            public BackstageType OpenBackstageItem
            {
                get { return _openBackstageItem; }
            }

        #endregion OpenBackstageItem

        #region SelectedBackstageItem

            /// <summary>
            /// Each backstage panel keeps its own selected index. The file and settings indices
            /// live in enum fields of this class, and the library index lives in LibraryViewModel.
            /// The getter reads the index of the panel named by OpenBackstageItem and returns 0 for
            /// any other value.
            /// </summary>
            public int SelectedBackstageItem
            {
                get
                {
                    switch (OpenBackstageItem)
                    {
                        case BackstageType.File:
                            return (int)_fileSelectedBackstageItem;
                        case BackstageType.Library:
                            return LibraryViewModel.LibrarySelectedBackstageIndex;
                        case BackstageType.Settings:
                            return (int) _settingsSelectedBackstageItem;
                        default:
                            return 0;
                    }
                }
                set
                {
                    // Returning on an unchanged value keeps the keyboard open and avoids a
                    // needless notification when the binding writes back the current index.
                    if (SelectedBackstageItem == value) return;
                    switch (OpenBackstageItem)
                    {
                        case BackstageType.File:
                            if ((int)_fileSelectedBackstageItem != value)
                            {
                                // Moving to another entry hides the on-screen keyboard. The
                                // Show... and Open...Backstage methods do the same whenever the
                                // visible content changes.
                                OnScreenKeyboard.Hide();
                            }
                            // The integer from the binding is cast straight to the enum, so the
                            // stored value is whatever index the view passes in.
                            _fileSelectedBackstageItem = (FileBackstageItemIndex)value;
                            break;
                        case BackstageType.Library:
                            if (LibraryViewModel.LibrarySelectedBackstageIndex != value)
                            {
                                OnScreenKeyboard.Hide();
                            }
                            // The library index is stored in LibraryViewModel rather than here, so
                            // the getter reads it back from there too.
                            LibraryViewModel.LibrarySelectedBackstageIndex = value;
                            break;
                        case BackstageType.Settings:
                            if ((int) _settingsSelectedBackstageItem != value)
                            {
                                OnScreenKeyboard.Hide();
                            }
                            _settingsSelectedBackstageItem = (SettingsBackstageItemIndex) value;
                            break;
                    }
                    // Raised after storing, so bindings that re-read SelectedBackstageItem get the
                    // new index of the open panel.
                    OnPropertyChanged();
                }
            }

        #endregion SelectedBackstageItem

        #region LibraryViewModel

            /// <summary>
            /// View model of the library backstage
            /// </summary>
            public LibraryViewModel LibraryViewModel { get; } = new LibraryViewModel();

        #endregion LibraryViewModel

        #region Templates

            /// <summary>
            /// Templates of the New view: an empty application, then one for each deck of the library
            /// </summary>
            public IEnumerable<AssistConfigTemplate> Templates =>
                new[] { new AssistConfigTemplate() }.Concat(Globals.Instance.Library.Decks.Select(d => new AssistConfigTemplate { Deck = d })).ToList();

        #endregion Templates

        #region SettingsBackstageItemsVisible

            private Visibility _settingsBackstageItemsVisible = Visibility.Collapsed;

            /// <summary>
            /// Sichtbarkeit des Backstage Elements Einstellungen
            /// </summary>
            public Visibility SettingsBackstageItemsVisible
            {
                get { return _settingsBackstageItemsVisible; }
                set
                {
                    if (_settingsBackstageItemsVisible == value) return;

                    _settingsBackstageItemsVisible = value;
                    OnPropertyChanged();
                }
            }

        #endregion SettingsBackstageItemsVisible

        #region SimulationSelectedBool

        private bool _simulationSelected;

        /// <summary>
        /// Signalisiert, wenn die Simulations-Ansicht angezeigt wird
        /// </summary>
        public bool SimulationSelected
        {
            get
            {
                return _simulationSelected;
            }
            set
            {
                if (_simulationSelected == value) return;

                _simulationSelected = value;
                OnPropertyChanged();
            }
        }

        #endregion SimulationSelectedBool

        #region TransferSelectedBool

        private bool _transferSelected;

        /// <summary>
        /// Signalisiert, wenn die Download-Ansicht angezeigt wird
        /// </summary>
        public bool TransferSelected
        {
            get
            {
                return _transferSelected;
            }
            set
            {
                if (_transferSelected == value) return;
                _transferSelected = value;
                OnPropertyChanged();
            }
        }

        #endregion TransferSelectedBool
        #region ReportingDataVisibilityProperty

        /// <summary>
        /// Visible when the file backstage opened with an invalid configuration, collapsed
        /// otherwise. OpenFileBackstage sets it together with PrintButtonEnabled.
        /// </summary>
        private Visibility _reportMissingDataVisibility;

        public Visibility ReportMissingDataVisibility
        {
            get { return _reportMissingDataVisibility; }
            set
            {
                if (_reportMissingDataVisibility == value) { return; }
                _reportMissingDataVisibility = value;
                OnPropertyChanged();
            }
        }

        #endregion ReportingDataVisibilityProperty
        #endregion Properties

        #region View-Objects

        /// <summary>
        /// Die Material-Ansicht/View
        /// </summary>
        private MaterialView _materialView;
        /// <summary>
        /// Die Methoden-Ansicht/View
        /// </summary>
        private MethodsView _methodView;
        /// <summary>
        /// Die Simulations-Ansicht/View
        /// </summary>
        private Views.MainContent.Simulation _simulationView;
        /// <summary>
        /// Die Download-Ansicht/View
        /// </summary>
        private Download _downloadView;
        /// <summary>
        /// Die Simulations-Ansicht/ViewModel
        /// </summary>
        private SimulationViewModel _simulationViewModel;
        /// <summary>
        /// Die Material-Ansicht/ViewModel
        /// </summary>
        private MaterialViewModel _materialViewModel;
        /// <summary>
        /// Die Methoden-Ansicht/ViewModel
        /// </summary>
        private MethodsViewModel _methodsViewModel;
        /// <summary>
        /// Die Download-Ansicht/ViewModel
        /// </summary>
        private DownloadViewModel _downloadViewModel;
        #endregion 

        #region General Methods
            /// <summary>
            /// Öffnet eine Konfigurationsakte
            /// </summary>
            /// <param name="file">Element, welches die Informationen über die Akte beinhaltet, welche geöffnet werden soll</param>
            public async void OpenAssistConfigFile(ConfigFileItem file,bool clone=false)
            {
                // The clone flag is handed on unchanged to Globals.OpenAssistConfig. The window is
                // updated only when Globals reports that the configuration was opened.
                if (await Globals.Instance.OpenAssistConfig(file, clone))
                {
                    AfterSetAssistConfig();
                }
            }
            /// <summary>
            /// Handelt wie beim Erstellen einer neuen Konfiguration und ist MVVM-Methode, um neue Konfigurationsakte zu erstellen
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            public async void CreateNewAssistConfig(object obj)
            {
                // The parameter is cast with as, so anything other than an AssistConfigTemplate
                // reaches Globals as null. AfterSetAssistConfig runs only when creation succeeded.
                if (await Globals.Instance.CreateNewAssistConfig(obj as AssistConfigTemplate))
                {
                    AfterSetAssistConfig();
                }
            }           

            /// <summary>
            /// Klappt alle FIle- und Library-Elemente im Backstage ein
            /// </summary>
            public void CloseBackstages()
            {
                // Only the visibilities change. _openBackstageItem keeps its last value, so
                // SelectedBackstageItem still routes to the panel that was open last.
                FileBackstageItemsVisible = Visibility.Collapsed;
                LibraryBackstageItemsVisible = Visibility.Collapsed;
                SettingsBackstageItemsVisible = Visibility.Collapsed;
            }
            /// <summary>
            /// Without a file item, the file is chosen in the file dialog.
            /// </summary>
            public async void OpenAssistConfig(object obj)
            {
                // Any parameter that is not a ConfigFileItem is also turned into null by the cast.
                // The clone flag is always false on this path.
                if (await Globals.Instance.OpenAssistConfig(obj as ConfigFileItem, false))
                {
                    AfterSetAssistConfig();
                }
            }

            /// <summary>
            /// Zeigt das Backstage-Element Akte an
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private void OpenFileBackstage(object obj)
            {
                // The print button and the missing-data hint are computed from CurrentConfigValid
                // at the moment the panel opens.
                if (!Globals.Instance.CurrentConfigValid)
                {
                    PrintButtonEnabled = false;
                    ReportMissingDataVisibility = Visibility.Visible;
                }
                else
                {
                    PrintButtonEnabled = true;
                    ReportMissingDataVisibility = Visibility.Collapsed;
                }
                // The field is written directly because OpenBackstageItem has no setter. The two
                // change notifications at the end tell bindings about it.
                _openBackstageItem = BackstageType.File;
                FileBackstageItemsVisible = Visibility.Visible;
                LibraryBackstageItemsVisible = Visibility.Collapsed;
                SettingsBackstageItemsVisible = Visibility.Collapsed;
                ApplicationSettings.UpdateContent();
                OnScreenKeyboard.Hide();
                // Raised last, after the type and visibilities are set, so a re-read of
                // SelectedBackstageItem already routes to the file panel and yields its stored
                // index.
                OnPropertyChanged(nameof(OpenBackstageItem));
                OnPropertyChanged(nameof(SelectedBackstageItem));
            }
            /// <summary>
            /// Zeigt das Backstage-Element Bibliothek an
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private void OpenLibraryBackstage(object obj)
            {
                // Same sequence as for the file panel, without the print checks. The selected
                // index then comes from LibraryViewModel.
                _openBackstageItem = BackstageType.Library;
                FileBackstageItemsVisible = Visibility.Collapsed;
                LibraryBackstageItemsVisible = Visibility.Visible;
                SettingsBackstageItemsVisible = Visibility.Collapsed;
                OnScreenKeyboard.Hide();
                OnPropertyChanged(nameof(OpenBackstageItem));
                OnPropertyChanged(nameof(SelectedBackstageItem));
            }
            /// <summary>
            /// Zeigt das Backstage-Element Einstellungen an
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private void OpenSettingsBackstage(object obj)
            {
                _openBackstageItem = BackstageType.Settings;
                FileBackstageItemsVisible = Visibility.Collapsed;
                LibraryBackstageItemsVisible = Visibility.Collapsed;
                SettingsBackstageItemsVisible = Visibility.Visible;
                // The settings view's COM port update runs on every opening of this panel, before
                // the notifications below.
                SettingsView.UpdateCOMPorts();
                OnScreenKeyboard.Hide();
                OnPropertyChanged(nameof(OpenBackstageItem));
                OnPropertyChanged(nameof(SelectedBackstageItem));
            }
            /// <summary>
            /// Lädt die zur Programmversion passende Anleitung herunter und öffnet sie
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private async void OpenManual(object obj)
            {
                // The outer try catches every exception, so the final line that clears the busy
                // flag is reached on success and failure alike.
                Globals.Instance.IsBusy = true;
                try
                {
                    // The version list URL is DocLocation with a fixed file name appended by plain
                    // concatenation, so DocLocation has to end with a separator.
                    var url = new Uri(Globals.Instance.SystemConfig.DocLocation + "Manual-Version.xml");
                    try
                    {
                        using (var client = new WebClient())
                        {
                            var versionData = await client.DownloadDataTaskAsync(url);
                            // An empty response is turned into an exception inside the inner try.
                            // It is only logged, and the local copy in Docs is not overwritten
                            // with zero bytes.
                            if (versionData.Length == 0)
                                throw new HttpListenerException(400);
                            // The relative path is resolved against the process's current
                            // directory, and the Docs folder must exist there. Otherwise the write
                            // throws and is logged by the catch below.
                            File.WriteAllBytes("Docs\\Manual-Version.xml", versionData);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed download is only logged, and execution goes on with whatever
                        // version list is already stored locally.
                        Logger.Exception(e, LogMessage.FTP_CONNECTION_FAILED, url.ToString());
                    }

                    DataAccess.ReadXml<PdfsVersionInfo>("Docs\\Manual-Version.xml", out var versions);
                    // An entry whose version equals the assembly version exactly is preferred.
                    var manual = versions.Pdfs.FirstOrDefault(pdf => pdf.Version.Equals(Globals.Instance.AssemblyVersion));
                    if (manual == null)
                    {
                        // Without an exact match, the entry with the greatest Version under that
                        // type's ordering is used. An empty list leaves nothing to choose and ends
                        // in the outer error message.
                        manual = versions.Pdfs.OrderBy(pdf => pdf.Version).LastOrDefault();
                        if (manual == null)
                            throw new FileNotFoundException("Manual-Versions-File");
                    }

                    // url is reused, so a failure in the second download logs the manual's address
                    // rather than the version list's.
                    url = new Uri(Globals.Instance.SystemConfig.DocLocation + manual.FileName);
                    // Only the file-name part of the manual's FileName is kept, so a remote name
                    // with folders is still saved directly in Docs. Example: "docs/manual.pdf"
                    // becomes Docs\manual.pdf.
                    var localPath = Path.Combine("Docs", Path.GetFileName(manual.FileName));
                    try
                    {
                        using (var client = new WebClient())
                        {
                            var manualData = await client.DownloadDataTaskAsync(url);
                            // As with the version list, an empty download counts as a failure, so
                            // an existing local manual is kept.
                            if (manualData.Length == 0)
                                throw new HttpListenerException(400);
                            File.WriteAllBytes(localPath, manualData);
                        }
                    }
                    catch (Exception e)
                    {
                        // A download failure is tolerated here, because the manual can still be
                        // opened from an earlier download.
                        Logger.Exception(e, LogMessage.FTP_CONNECTION_FAILED, url.ToString());
                    }

                    // Opening fails only when neither this download nor an earlier one left the
                    // file in Docs.
                    if (!File.Exists(localPath))
                        throw new FileNotFoundException(localPath);
                    // Process.Start with a document path opens it in the program associated with
                    // its file type.
                    Process.Start(localPath);
                }
                catch (Exception e)
                {
                    // Every failure above ends here with a log entry and one error message,
                    // including a missing or unreadable version list.
                    Logger.Exception(e, LogMessage.PDF_OPEN);
                    Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Pdf_Open_Failed", true, true, false, null));
                }
                Globals.Instance.IsBusy = false;
            }
            #region Report creating
            /// <summary>
            /// Asks for the target file first, and nothing else happens when the dialog is
            /// cancelled.
            /// </summary>
            public async void CreateConfigAsPDF(object obj)
            {
                // The suggested name is the configuration's display name plus "_Report.pdf".
                // RestoreDirectory puts the process's current directory back after the dialog,
                // which keeps relative paths such as Docs pointing where they did.
                var saveAsDialog = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = "PDF|*.pdf",
                    RestoreDirectory = true,
                    FileName =  Globals.Instance.CurrentConfig.DisplayFileName+ "_Report.pdf"
                };
                if (saveAsDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // GetFullPath makes the chosen name absolute before it is handed to the report
                    // process.
                    var reportFileName = Path.GetFullPath(saveAsDialog.FileName);

                    // The busy state and its button are set here. They are cleared by
                    // CreateReport's finally block or by CancleCreatePDF.
                    Globals.Instance.IsBusy = true;
                    Globals.Instance.BusyIndicatorButtonVisibility = Visibility.Visible;
                    await CreateReport(reportFileName);
                }
            }
            /// <summary>
            /// Cancelling does not wait for the report process. The busy state is cleared at once,
            /// and CreateReport's finally block clears it again once its wait ends.
            /// </summary>
            public void CancleCreatePDF(object obj)
            {
                Logger.Write(LogLevel.Info,LogMessage.REPORT_GenerationCancel);
                PipeServer.CancelCurrentReportProcess();
                Globals.Instance.IsBusy = false;
                Globals.Instance.BusyIndicatorButtonVisibility = Visibility.Collapsed;
            }








            /// <summary>
            /// Creates the report in the given file
            /// </summary>
            /// <param name="folderName">Full path of the report file</param>
            private async Task CreateReport(string folderName)
            {
                // The parameter is the full path of the report file, not a folder, despite its
                // name.
                try
                {
                    // All blocking work, including the wait for the report process, runs on a
                    // thread-pool thread so the UI thread stays responsive. Exceptions thrown
                    // inside reach the catch below through the await.
                    await Task.Run(() =>
                    {
                        // The info container carries the report path, the configuration's file
                        // name (or a fixed fallback name when it has no file path), the current
                        // culture and the user name with any domain prefix removed by
                        // AccountUserName.
                        var infos = new AssistIOBridge.InfoContainer(folderName, Path.GetFileName(Globals.Instance.CurrentConfig?.FilePath?.FullPath ?? "VIALABprogram1"), Globals.Instance.CurrentCultureInfo, AccountUserName(Globals.Instance.UserConfig.UserName));
                        var reportParameter = Globals.Instance.UserConfig?.ReportParameterContainer;
                        // Starts the report executable behind a pipe server. Its messages go to
                        // Interface_MessageReceived, which carries on the exchange while this
                        // thread waits.
                        var pS = PipeServer.Start("EVBEDOR.ReportProcessor.exe", Interface_MessageReceived, reportParameter,infos);
                        // Blocks the worker thread until the report process has exited.
                        pS.ConnectedProcess.WaitForExit();
                        var exitCode = pS.ConnectedProcess.ExitCode;
                        Console.WriteLine($"IPC Server ended with Code: {exitCode}");
                        Logger.Write(LogLevel.Info, LogMessage.REPORT_Exited, formatParameter: exitCode.ToString());
                        // The process handle is closed and the server disposed only after the exit
                        // code has been read, because ExitCode is no longer readable after Close.
                        pS.ConnectedProcess?.Close();
                        pS.Dispose();
                    });
                }
                catch (Exception e)
                {
                    Logger.Exception(e, LogMessage.REPORT_TaskFailed);
                    Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_GenerationFailed", false, true, false, null));
                }
                finally
                {
                    // Runs after success, failure or cancellation alike, so the busy indicator
                    // does not stay on once CreateReport ends.
                    Globals.Instance.IsBusy = false;
                    Globals.Instance.BusyIndicatorButtonVisibility = Visibility.Collapsed;
                }
            }
            /// <summary>
            /// Carries the exchange with the report process. The normal order is: Startup_Reply,
            /// then the info is sent; SendInfo_Success, then the current configuration is sent; any
            /// number of resource requests are answered; GenerateReport_Success, then Shutdown.
            /// Each error reply shows a message and also sends Shutdown, so the process can exit
            /// and the wait in CreateReport ends.
            /// </summary>
            private void Interface_MessageReceived(object sender, DataPacket data)
            {
                // Messages from any sender other than a PipeServer are ignored, because every
                // reply needs the server instance.
                if (sender is PipeServer server)
                {
                    // Console log detail follows the debug level from the report parameters.
                    // Without parameters the console log is off.
                    var logLevel = Globals.Instance.UserConfig.ReportParameterContainer?.C_DebugLogLevel ?? LogLevel.Off;
                    
                    switch (data.Command)
                    {
                        // The first message from the started process, answered by sending the
                        // info.
                        case IPCCommand.Startup_Reply:
                            AssistIOBridge.WriteConsoleLog(logLevel, "IPC Server -> Sending Info");
                            Logger.Write(LogLevel.Info,LogMessage.REPORTPROCESSOR_ServerSendingInfo);
                            server.SendInfo();
                            break;
                        // The current configuration is sent only after the info was accepted.
                        case IPCCommand.SendInfo_Success:
                            AssistIOBridge.WriteConsoleLog(logLevel, "IPC Server -> Sending Config...");
                            Logger.Write(LogLevel.Info, LogMessage.REPORTPROCESSOR_ServerSendingConfig);
                            server.SendConfig(Globals.Instance.CurrentConfig);
                            break;
                        // A failure while sending the info or the configuration shows the generic
                        // generation error and shuts the process down instead of continuing.
                        case IPCCommand.SendInfo_Error:
                            Console.WriteLine("IPC Server -> Sending Info failed!");
                            Logger.Write(LogLevel.Error,LogMessage.REPORTPROCESSOR_ServerSendingInfoFailed);
                            Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_GenerationFailed", false, true, false, null));
                            AssistIOBridge.WriteConsoleLog(logLevel, "\t\t- Shutting down client");
                            server.SendMessage(IPCCommand.Shutdown);
                            break;
                        case IPCCommand.SendConfig_Error:
                            Console.WriteLine("IPC Server -> Sending Config failed!");
                            Logger.Write(LogLevel.Error,LogMessage.REPORTPROCESSOR_ServerSendingConfigFailed);
                            Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_GenerationFailed", false, true, false, null));
                            AssistIOBridge.WriteConsoleLog(logLevel, "\t\t- Shutting down client");
                            server.SendMessage(IPCCommand.Shutdown);
                            break;
                        case IPCCommand.LocalizedResource_Request:
                            Console.WriteLine("IPC Server -> Resource request");
                            // The key arrives as big-endian UTF-16 bytes, and the reply uses the
                            // same encoding in the form key:text. Example: key "Title" with text
                            // "Report" is sent back as "Title:Report".
                            var key = System.Text.Encoding.BigEndianUnicode.GetString(data.Data);
                            Logger.Write(LogLevel.Debug,LogMessage.REPORTPROCESSOR_ServerReceivedResourceRequest, formatParameter: key);
                            Console.WriteLine($"\t\tKey: {key}");
                            var localizedString = Library.Library.GetLocalizedString(key);
                            var sendData = System.Text.Encoding.BigEndianUnicode.GetBytes($"{key}:{localizedString}");
                            server.SendMessage(new DataPacket(IPCCommand.LocalizedResource_Return, sendData));
                            break;
                        // On success nothing is shown here; the process is simply told to shut
                        // down.
                        case IPCCommand.GenerateReport_Success:
                            Logger.Write(LogLevel.Info,LogMessage.REPORTPROCESSOR_ServerShutdownClient);
                            AssistIOBridge.WriteConsoleLog(logLevel, "IPC Server -> Shutting down Client");
                            server.SendMessage(IPCCommand.Shutdown);
                            break;
                        case IPCCommand.GenerateReport_Error:
                            Console.WriteLine("IPC Server -> Generating report failed!");
                            // The error code is the first payload byte. A null or empty payload
                            // gives 100, which is then cast to ReportExitCode like any other
                            // value.
                            var code = data.Data?.Length > 0 ? data.Data[0] : 100;
                            var errorCode = (ReportExitCode)code;
                            Console.WriteLine($"\t\tErrorCode: {errorCode}");
                            // Only these three codes get their own message. Any other code shows
                            // none, and the shutdown below is sent in every case.
                            switch (errorCode)
                            {
                                case ReportExitCode.Error_IsOpen:                                    
                                    Logger.Write(LogLevel.Error, LogMessage.REPORTPROCESSOR_ReportIsOpen);
                                    Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_IsOpen", true, true, false, null));
                                    break;
                                case ReportExitCode.Error_OpenFailed:
                                    Logger.Write(LogLevel.Error, LogMessage.REPORTPROCESSOR_FailedToOpen);
                                    Logger.Write(LogLevel.Error, LogMessage.REPORTPROCESSOR_ReportGenerationFailed);
                                    Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_OpenFailed", false, true, false, null));
                                    break;
                                case ReportExitCode.Error_Generating:
                                    Logger.Write(LogLevel.Error, LogMessage.REPORTPROCESSOR_ReportGenerationFailed);
                                    Globals.Instance.ShowError(this, new ErrorKeyEventArgs("Report_GenerationFailed", false, true, false, null));
                                    break;
                            }
                            
                            //stop server...
                            Logger.Write(LogLevel.Info,LogMessage.REPORTPROCESSOR_ServerShutdownClient);
                            AssistIOBridge.WriteConsoleLog(logLevel, "\t\t- Shutting down client");
                            // Sending Shutdown lets the process end, so the WaitForExit in
                            // CreateReport returns.
                            server.SendMessage(IPCCommand.Shutdown);
                            break;
                        // The process announces its own shutdown, which is only logged and not
                        // answered.
                        case IPCCommand.Shutdown:
                            Logger.Write(LogLevel.Info,LogMessage.REPORTPROCESSOR_ServerShuttingDown);
                            Console.WriteLine("IPC Server -> Shutting down...");
                            break;
                    }
                }
            }
            #endregion



            /// <summary>
            /// Nimmt domain-name aus Windows-Username, um bei Akte gespeichert werden zu können
            /// </summary>
            /// <param name="wholeName"></param>
            /// <returns></returns>
            private string AccountUserName(string wholeName)
            {
                var strArray = Convert.ToString(wholeName).Split('\\');
                return strArray[strArray.Length - 1];
            }
            /// <summary>
            /// MVVM-Methode, um Download/Transfer-View anzuzeigen
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private void ShowTransfer(object obj)
            {
                // The view model and the view are built once and reused. Both live until
                // CloseAssistConfig drops them.
                if (_downloadView == null)
                {
                    if (_downloadViewModel == null)
                    {
                        _downloadViewModel = new DownloadViewModel();
                    }
                    // Invoke runs the construction synchronously on the UI thread, so the view
                    // exists before it is assigned below even when this method runs on another
                    // thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _downloadView = new Download()
                        {
                            DataContext = _downloadViewModel
                        };

                    });
                }

                // Leaving for the download view first stops a running simulation, if its stop
                // command allows it. The material and methods views do the same.
                if (_simulationViewModel?.StopCommand?.CanExecute(null) == true)
                    _simulationViewModel.StopCommand.Execute(null);

                // The keyboard is hidden only when the shown view actually changes.
                if (MainView != _downloadView)
                {
                    OnScreenKeyboard.Hide();
                }
                MainView = _downloadView;
                // The header flags are recomputed after every switch, so the tab of the newly
                // shown view is marked.
                NotifyHeaderItems();
            }

            /// <summary>
            /// MVVM-Methode, um Simulations-View anzuzeigen
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            private void ShowSimulation(object obj)
            {
                // Unlike the other Show... methods, no StopCommand runs here, so switching to the
                // simulation view leaves a running simulation alone.
                if (_simulationView == null)
                {
                    if (_simulationViewModel == null)
                    {
                        _simulationViewModel = new SimulationViewModel();
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _simulationView = new Views.MainContent.Simulation()
                        {
                            DataContext = _simulationViewModel
                        };
                    });
                }

                if (MainView != _simulationView)
                {
                    OnScreenKeyboard.Hide();
                }
                MainView = _simulationView;
                NotifyHeaderItems();
            }
            /// <summary>
            /// MVVM-Methode, um den Simulation-Button zu aktivieren/deaktivieren, wenn eine Konfigurtionsötei geöffnet ist
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            /// <returns>Gibt zurück, ob der Simulation-Button enabled oder disabled ist</returns>
            private bool CanShowSimulation(object obj)
            {
                // Adds a valid configuration to the methods checks. Simulation and transfer
                // therefore stay disabled while the configuration is invalid, even when methods
                // can be shown.
                return CanShowMethods(obj) && _methodsViewModel != null && Globals.Instance.CurrentConfigValid;
            }
            /// <summary>
            /// MVVM-Methode, um Material-View anzuzeigen
            /// </summary>
            /// <param name="obj"></param>
            private void ShowMaterial(object obj)
            {
                // Also called from the constructor and AfterSetAssistConfig with a null parameter,
                // which this method does not use.
                if (_materialView == null)
                {
                    if (_materialViewModel == null)
                    {
                        _materialViewModel = new MaterialViewModel();
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _materialView = new MaterialView()
                        {
                            DataContext = _materialViewModel
                        };
                    });
                }

                if (_simulationViewModel?.StopCommand?.CanExecute(null) == true)
                    _simulationViewModel.StopCommand.Execute(null);

                if (MainView != _materialView)
                {
                    OnScreenKeyboard.Hide();
                }
                MainView = _materialView;
                NotifyHeaderItems();
            }
            /// <summary>
            /// MVVM-Methode, um die Methoden-View anzuzeigen
            /// </summary>
            /// <param name="obj"></param>
            private void ShowMethods(object obj)
            {
                // Methods may already have been built by InitViewModels, in which case only the
                // switch below happens.
                if (_methodView == null)
                {
                    if (_methodsViewModel == null)
                    {
                        _methodsViewModel = new MethodsViewModel();
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _methodView = new MethodsView()
                        {
                            DataContext = _methodsViewModel
                        };
                    });
                }

                if (_simulationViewModel?.StopCommand?.CanExecute(null) == true)
                    _simulationViewModel.StopCommand.Execute(null);

                if (MainView != _methodView)
                {
                    OnScreenKeyboard.Hide();
                }
                MainView = _methodView;
                // Each time the methods view is shown, the first available tab is selected again.
                // With no tabs the selection becomes null.
                _methodsViewModel.SelectedTab = _methodsViewModel.AvailableTabs.FirstOrDefault();
                NotifyHeaderItems();
            }
            /// <summary>
            /// MVVM-Methode, um den Methoden-Button zu aktivieren/deaktivieren, wenn eine Konfigurtionsötei geöffnet ist
            /// </summary>
            /// <param name="obj">Parameter, der benötigt wird, um das Zuweisen des Befehls an den MVVM-Button zu ermöglichen</param>
            /// <returns>Gibt zurück, ob der Methoden-Button enabled oder disabled ist</returns>
            private bool CanShowMethods(object obj)
            {
                // _methodsViewModel is created either by ShowMethods or by InitViewModels after
                // every well is filled in. Until then the Methods button stays disabled, even with
                // pipette, tip and deck content set.
                if (AssistConfigLoaded(obj) && _methodsViewModel != null)
                {
                    // Methods need a pipette, a tip and at least one deck section with content. A
                    // deck whose sections are all empty keeps the button disabled.
                    if (Globals.Instance.CurrentConfig.Pipette != null &&
                        Globals.Instance.CurrentConfig.Tip != null &&
                        !Globals.Instance.CurrentConfig.Deck.Sections.IsNullOrEmpty() &&
                        Globals.Instance.CurrentConfig.Deck.Sections.Any(i => i.Content != null))
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                } 
            }


            /// <summary>
            /// Initialisiert und befüllt alle Ansichten, welche im Hintergrund gelallen werden müssen dierkt nach dem Laden der Konfigurationsakte, damit
            /// es keine lange Ladezeiten bei der Verwendung mehr gibt
            /// </summary>
            private void InitViewModels()
            {
                // The waiting runs on a thread-pool thread; only the final creation of the view
                // model and view goes back to the UI thread.
                Task.Run(() =>
                {
                    var wellsIncomplete = true;
                    do
                    {
                        // The loop always waits 50 ms before its first check, then checks again
                        // every 50 ms while any section is incomplete.
                        Task.Delay(50).Wait();
                        wellsIncomplete = false;
                        // CurrentConfig is read anew on every pass. A missing deck yields an empty
                        // list, which ends the loop after one pass.
                        foreach (var ss in Globals.Instance.CurrentConfig.Deck?.Sections.Where(s => s.Content != null) ?? new List<Section>())
                        {
                            var content = ss.Content;
                            // A section counts as complete once it holds at least rows × columns
                            // well entries. Example: 8 rows and 12 columns need 96 entries; with
                            // 95 the loop waits another 50 ms.
                            if (content.Wells.WellInformations.IsNullOrEmpty() ||
                                content.Wells.WellInformations.Count <
                                content.Wells.RowCount * content.Wells.CollumnCount)
                            {
                                wellsIncomplete = true;
                                break;
                            }
                        }
                    } while (wellsIncomplete);
                    // The methods objects are created or updated through the dispatcher because
                    // WPF controls belong to the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (_methodsViewModel == null)
                        {
                            _methodsViewModel = new MethodsViewModel();
                        }
                        else
                        {
                            // An existing view model is kept and given the current configuration
                            // instead of being recreated, so an existing view stays bound to it.
                            _methodsViewModel.ApplyConfig(Globals.Instance.CurrentConfig);
                        }

                        if (_methodView == null)
                        {
                            _methodView = new MethodsView()
                            {
                                DataContext = _methodsViewModel
                            };
                        }
                });
                });
            }



        /// <summary>
        /// Aktualisiert die Header-Items
        /// </summary>
        private void NotifyHeaderItems()
        {
            // Each flag is true only when MainView is that exact view instance. A null MainView
            // clears all four.
            MaterialSelected = MainView != null && MainView == _materialView;
            MethodsSelected = MainView != null && MainView == _methodView;
            SimulationSelected = MainView != null && MainView == _simulationView;
            TransferSelected = MainView != null && MainView == _downloadView;
        }

        /// <summary>
        /// Finishes every change of the current configuration. With backstageState true the
        /// backstage panels stay as they are; CloseAssistConfig passes true, while the open and
        /// create paths let the panels collapse.
        /// </summary>
        private void AfterSetAssistConfig(bool backstageState = false)
        {
            if (!backstageState)
            {
                CloseBackstages();
            }

            if (Globals.Instance.CurrentConfig != null)
            {
                // The material view is shown when no view exists yet or another view is active. If
                // material is already shown, IExtendedLifecycle.Loaded is called instead, because
                // assigning the same view again would raise no change.
                if (MainView == null || !MaterialSelected)
                {
                    ShowMaterial(null);
                }
                else if (MainView is IExtendedLifecycle lifecycle)
                {
                    lifecycle.Loaded();
                }

                // Starts the background preparation of the methods view for the configuration just
                // set.
                InitViewModels();
            }

            // Makes WPF re-query CanExecute, so buttons gated on AssistConfigLoaded,
            // CanShowMethods and CanShowSimulation reflect the new configuration.
            CommandManager.InvalidateRequerySuggested();
        }
        private async void CloseAssistConfig(object obj)
        {
            // A true result from AskSaveCancel stops the close and leaves the configuration and
            // all views untouched.
            if (await Globals.Instance.AskSaveCancel(false))
                return;

            // Both converters' control caches are emptied along with the cached views, so the next
            // configuration starts with none of them.
            MethodsTabContentConverter.ClearControlCache();
            LabwareModelToUIConverter.ClearControlCache();
            _materialView = null;
            _materialViewModel = null;
            _methodView = null;
            // DisposeIfNotNull is applied to the methods view model and to the simulation and
            // download objects. The material view, its view model and the methods view are only
            // set to null.
            _methodsViewModel.DisposeIfNotNull();
            _methodsViewModel = null;
            _simulationView.DisposeIfNotNull();
            _simulationView = null;
            _simulationViewModel.DisposeIfNotNull();
            _simulationViewModel = null;
            _downloadView.DisposeIfNotNull();
            _downloadView = null;
            _downloadViewModel.DisposeIfNotNull();
            _downloadViewModel = null;

            // Clears the current configuration in Globals, with isNewConfig set.
            Globals.Instance.SetNewAssistConfig(null, isNewConfig: true);
            // Passing true keeps the backstage panels as they are, while command states are still
            // re-evaluated.
            AfterSetAssistConfig(true);
            // Index 2 is written to whichever panel OpenBackstageItem names at this moment.
            SelectedBackstageItem = 2;
            // Set before Close, so the flag is already true when the window's close handling runs.
            StartupWindowOnClose = true;
            Window.Close();
            OnScreenKeyboard.Hide();
        }
        /// <summary>
        /// The command parameter is ignored; enablement depends only on the Globals flag.
        /// </summary>
        private bool AssistConfigLoaded(object obj)
        {
            return Globals.Instance.CurrentAssistConfigLoaded;
        }
    #endregion Methoden
    #region INotifyPropertyChanged
        /// <summary>
        /// Bietet die Möglichkeit, zu "informieren", wenn sich ein (Bindungs-)Property ändert
        /// Implementiert das Interface <see cref="INotifyPropertyChanged" />
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without
        /// arguments. The Open...Backstage methods pass names explicitly because they raise changes
        /// for other properties.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    #endregion
    }
}
