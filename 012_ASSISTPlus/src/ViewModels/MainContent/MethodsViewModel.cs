using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.ViewModels.Dialogs;
using ASSIST_Plus.Views.Dialogs;

namespace ASSIST_Plus.ViewModels.MainContent
{
    /// <summary>
    /// View model of the methods view: the steps of the current configuration, the step types a
    /// step can be added from, and the settings tabs of the selected step.
    /// </summary>
    public class MethodsViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// The step types the user can add, in the order they are offered.
        /// </summary>
        private static readonly StepTypes[] ADDABLE_STEP_TYPES =
        {
            StepTypes.Transfer, StepTypes.RepeatDispense, StepTypes.Dilute, StepTypes.MultiAspirate, StepTypes.Mix,
            StepTypes.ManualFilling_First, StepTypes.ManualFilling, StepTypes.Delay, StepTypes.Message
        };

        private AssistConfig _config;

        #endregion

        public MethodsViewModel()
        {
            AddStepCommand = new RelayCommand(AddStep, CanAddStep);
            DeleteStepCommand = new RelayCommand(DeleteStep, CanEditStep);
            MoveStepLeftCommand = new RelayCommand(o => MoveStep(o, -1), o => CanMoveStep(o, -1));
            MoveStepRightCommand = new RelayCommand(o => MoveStep(o, 1), o => CanMoveStep(o, 1));
            ShowValidationErrorsCommand = new RelayCommand(ShowValidationErrors, CanEditStep);

            ApplyConfig(Globals.Instance.CurrentConfig);
        }

        #region Properties

        /// <summary>
        /// Die Schritte der aktuellen Konfiguration.
        /// </summary>
        public ObservableCollection<Step> Steps => _config?.Steps;

        /// <summary>
        /// Ein Schritt je Schritttyp, der hinzugefügt werden kann; Quelle für Drag and Drop in die Schrittliste.
        /// </summary>
        public ObservableCollection<Step> StepTemplates { get; } = new ObservableCollection<Step>();

        private Step _selectedStep;

        /// <summary>
        /// Der ausgewählte Schritt, dessen Einstellungen angezeigt werden.
        /// </summary>
        public Step SelectedStep
        {
            get => _selectedStep;
            set
            {
                if (Equals(_selectedStep, value)) return;

                // The content converter is given no tab while the step changes, so no panel is
                // built for a tab of one step and the group of another.
                _selectedTab = null;
                OnPropertyChanged(nameof(SelectedTab));

                if (_selectedStep != null)
                    _selectedStep.ValidationChanged -= SelectedStep_ValidationChanged;
                _selectedStep = value;
                if (_selectedStep != null)
                    _selectedStep.ValidationChanged += SelectedStep_ValidationChanged;
                OnPropertyChanged();

                UpdateTabs();
            }
        }

        private ObservableCollection<StepAttributeGroupTypes> _availableTabs = new ObservableCollection<StepAttributeGroupTypes>();

        /// <summary>
        /// Die Einstellungs-Tabs des ausgewählten Schritts.
        /// </summary>
        public ObservableCollection<StepAttributeGroupTypes> AvailableTabs
        {
            get => _availableTabs;
            private set
            {
                if (Equals(_availableTabs, value)) return;
                _availableTabs = value;
                OnPropertyChanged();
            }
        }

        private StepAttributeGroupTypes? _selectedTab;

        /// <summary>
        /// Der angezeigte Tab des ausgewählten Schritts.
        /// </summary>
        public StepAttributeGroupTypes? SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value) return;
                _selectedTab = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Fügt einen Schritt hinzu; Parameter ist ein Schritttyp oder ein Schritt aus <see cref="StepTemplates"/>.
        /// </summary>
        public ICommand AddStepCommand { get; }

        /// <summary>
        /// Löscht den übergebenen Schritt.
        /// </summary>
        public ICommand DeleteStepCommand { get; }

        /// <summary>
        /// Verschiebt den übergebenen Schritt um eine Position nach vorne.
        /// </summary>
        public ICommand MoveStepLeftCommand { get; }

        /// <summary>
        /// Verschiebt den übergebenen Schritt um eine Position nach hinten.
        /// </summary>
        public ICommand MoveStepRightCommand { get; }

        /// <summary>
        /// Zeigt die Validierungsmeldungen des übergebenen Schritts.
        /// </summary>
        public ICommand ShowValidationErrorsCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the steps of the given configuration; the first step is selected.
        /// </summary>
        public void ApplyConfig(AssistConfig config)
        {
            if (_config?.Steps != null)
                _config.Steps.CollectionChanged -= Steps_CollectionChanged;

            _config = config;

            if (_config?.Steps != null)
                _config.Steps.CollectionChanged += Steps_CollectionChanged;

            // The templates take the defaults of the configuration's pipette.
            StepTemplates.Clear();
            foreach (StepTypes type in ADDABLE_STEP_TYPES)
                StepTemplates.Add(CreateStep(type));

            OnPropertyChanged(nameof(Steps));
            SelectedStep = _config?.Steps?.FirstOrDefault();
        }

        /// <summary>
        /// Creates a step of the given type with the defaults of the current pipette.
        /// </summary>
        private Step CreateStep(StepTypes type)
        {
            Step step = Step.CreateStep(type);
            if (_config?.Pipette != null)
                step.InsertDefaultData(_config.Pipette);
            return step;
        }

        private bool CanAddStep(object obj)
        {
            return _config != null && (obj is StepTypes || obj is Step);
        }

        private void AddStep(object obj)
        {
            StepTypes? type = obj is Step template ? template.Type : obj as StepTypes?;
            if (_config == null || type == null) return;

            Step step = CreateStep(type.Value);
            _config.AddStep(step);
            SelectedStep = step;
        }

        private bool CanEditStep(object obj)
        {
            return obj is Step step && _config?.Steps?.Contains(step) == true;
        }

        private void DeleteStep(object obj)
        {
            if (!(obj is Step step) || _config == null) return;

            // Removing the selected step unselects it; its neighbour is selected then.
            int index = _config.Steps.IndexOf(step);
            _config.RemoveStep(step);
            if (SelectedStep == null)
                SelectedStep = _config.Steps.ElementAtOrDefault(Math.Min(index, _config.Steps.Count - 1));
        }

        private bool CanMoveStep(object obj, int direction)
        {
            if (!CanEditStep(obj)) return false;
            int newIndex = _config.Steps.IndexOf((Step)obj) + direction;
            return newIndex >= 0 && newIndex < _config.Steps.Count;
        }

        private void MoveStep(object obj, int direction)
        {
            if (!CanMoveStep(obj, direction)) return;

            var step = (Step)obj;
            int oldIndex = _config.Steps.IndexOf(step);
            _config.MoveStep(step, oldIndex, oldIndex + direction);
        }

        private void ShowValidationErrors(object obj)
        {
            if (!(obj is Step step)) return;

            var window = new StepValidationErrorWindow();
            ((StepValidationErrorViewModel)window.DataContext).Step = step;
            window.ShowDialogExtended();
        }

        /// <summary>
        /// Reads the tabs of the selected step again; the shown tab stays when the step still has
        /// it, otherwise the first tab is shown.
        /// </summary>
        private void UpdateTabs()
        {
            var tabs = SelectedStep?.GetStepTabs() ?? new ObservableCollection<StepAttributeGroupTypes>();
            if (!tabs.SequenceEqual(AvailableTabs))
                AvailableTabs = tabs;

            if (SelectedTab == null || !AvailableTabs.Contains(SelectedTab.Value))
                SelectedTab = AvailableTabs.Cast<StepAttributeGroupTypes?>().FirstOrDefault();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// A changed value may add or drop a tab (e.g. the target mix of a repeat dispense); the
        /// step is validated after each change.
        /// </summary>
        private void SelectedStep_ValidationChanged(object sender, EventArgs e)
        {
            UpdateTabs();
        }

        /// <summary>
        /// A template dropped into the step list becomes a step of the configuration, so the list
        /// of templates gets a new one of its type. A removed selected step is unselected (a step
        /// moved by drag and drop is selected again by the drop).
        /// </summary>
        private void Steps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Step step in e.NewItems?.OfType<Step>() ?? Enumerable.Empty<Step>())
            {
                int index = StepTemplates.IndexOf(step);
                if (index >= 0)
                    StepTemplates[index] = CreateStep(step.Type);
            }

            if (SelectedStep != null && _config?.Steps?.Contains(SelectedStep) != true)
                SelectedStep = null;
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Löst die Verbindung zur Konfiguration und zum ausgewählten Schritt.
        /// </summary>
        public void Dispose()
        {
            if (_config?.Steps != null)
                _config.Steps.CollectionChanged -= Steps_CollectionChanged;
            _config = null;
            SelectedStep = null;
            StepTemplates.DisposeList();
            StepTemplates.Clear();
            PropertyChanged = null;
        }
    }
}
