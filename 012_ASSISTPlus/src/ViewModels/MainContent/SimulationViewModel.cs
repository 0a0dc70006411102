using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Simulation;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.ViewModels.MainContent
{
    /// <summary>
    /// View model that drives a protocol simulation. It rebuilds or rewinds the simulation when a
    /// configuration is applied, maps the play, pause, stop and skip commands onto it, and passes
    /// the simulation's changes on as its own property notifications.
    /// </summary>
    public class SimulationViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        /// <summary>
        /// Set by Pause so that the next Play only sets IsPlaying again and does not execute an
        /// instruction. It is cleared by Play, by SkipToStep and by a change of the global
        /// configuration.
        /// </summary>
        private bool _isInterrupted;


        private AssistConfig _assistConfig;

        /// <summary>
        /// Stellt die aktuelle Quellkonfiguration dar.
        /// </summary>
        public AssistConfig Configuration
        {
            get => _assistConfig;
            set
            {
                if (Equals(_assistConfig, value)) return;

                _assistConfig = value;

                OnPropertyChanged(nameof(Configuration));
            }
        }

        /// <summary>
        /// Steps, welche sich aus der Simulation ergeben.
        /// </summary>
        public List<Step> Steps => Simulation?.Instructions.Select(p => p.Step).ToList() ?? new List<Step>();


        private Step _selectedStep;

        /// <summary>
        /// Stellt den aktuell ausgewählten Step dar.
        /// </summary>
        public Step SelectedStep
        {
            get => _selectedStep;
            set
            {
                _selectedStep = value;
                OnPropertyChanged(nameof(SelectedStep));
            }
        }


        private ApplicationSimulation _simulation;

        /// <summary>
        /// Stellt die aktuelle Simulation dar.
        /// </summary>
        public ApplicationSimulation Simulation
        {
            get => _simulation;
            set
            {
                if (Equals(_simulation, value)) return;

                _simulation = value;

                // Steps, CurrentInstruction and TipVolume are all read from the simulation, so
                // swapping it must announce them as well.
                OnPropertyChanged(nameof(Steps));
                OnPropertyChanged(nameof(CurrentInstruction));
                OnPropertyChanged(nameof(TipVolume));
                OnPropertyChanged(nameof(Simulation));
            }
        }

        /// <summary>
        /// Stellt die aktuell ausgewählten Instruktion dar.
        /// </summary>
        public IInstruction CurrentInstruction => Simulation?.CurrentInstruction;


        private bool _isPlaying;

        /// <summary>
        /// Gibt an, ob die Simulation gerade läuft.
        /// </summary>
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                if (_isPlaying == value) return;

                _isPlaying = value;

                OnPropertyChanged(nameof(IsPlaying));
            }
        }


        /// <summary>
        /// Stellt das aktuelle Tip Volumen der Simulation dar.
        /// </summary>
        public int TipVolume => Simulation?.TipVolume ?? 0;


        private Visibility _showSubStepList = Visibility.Collapsed;

        /// <summary>
        /// Beinhaltet, ob die Substep Liste (von simulierten Steps) angezeigt
        /// werden soll.
        /// </summary>
        public Visibility ShowSubStepList
        {
            get => _showSubStepList;
            private set
            {
                if (_showSubStepList == value) return;

                _showSubStepList = value;

                OnPropertyChanged(nameof(ShowSubStepList));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Führt die Simulation fort.
        /// </summary>
        public ICommand PlayCommand { get; }

        /// <summary>
        /// Führt einen Replay der Simulation durch.
        /// </summary>
        public ICommand ReplayCommand { get; }

        /// <summary>
        /// Pausiert die Simulation.
        /// </summary>
        public ICommand PauseCommand { get; }

        /// <summary>
        /// Stoppt die Simulation
        /// </summary>
        public ICommand StopCommand { get; }

        /// <summary>
        /// Überspringt solange Instruktionen, bis die vorherige Instruktion in der Quelle 
        /// erreicht wird.
        /// </summary>
        public ICommand SkipToPreviousStepCommand { get; }

        /// <summary>
        /// Überspringt solange Instruktionen, bis die nächste Instruktion in der Quelle 
        /// erreicht wird. 
        /// </summary>
        public ICommand SkipToNextStepCommand { get; }

        /// <summary>
        /// Setzt den Durchlauf der Simulation fort.
        /// </summary>
        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Wird ausgeführt, sobald das Control geladen ist.
        /// </summary>
        public ICommand ControlLoaded { get; }

        /// <summary>
        /// Veränderdie Sichtbarkeit des SubSteplist in GridViews (Ändert Visibility)
        /// </summary>
        public ICommand ToggleSubStepListVisiblityCommand { get; }
        #endregion

        public SimulationViewModel()
        {
            HookConfigurationChanges();

            // Selecting a step in the view rewinds the simulation to that step. The comparison
            // with CurrentStep ends the loop that would otherwise start when
            // OnSimulationPropertyChanged sets SelectedStep from the simulation itself.
            PropertyChanged += async (s, e) =>
            {
                if (Simulation == null) return;

                if (e.PropertyName == nameof(SelectedStep) &&
                    Simulation.CurrentStep != SelectedStep)
                    await SkipToStep(SelectedStep);
            };
            PlayCommand = new RelayCommand(Play, CanPlay);
            ReplayCommand = new RelayCommand(Replay, CanReplay);
            PauseCommand = new RelayCommand(Pause, CanPause);
            StopCommand = new RelayCommand(Stop, CanStop);
            SkipToPreviousStepCommand = new RelayCommand(SkipToPreviousStep, CanSkipToPreviousStep);
            SkipToNextStepCommand = new RelayCommand(SkipToNextStep, CanSkipToNextStep);
            ContinueCommand = new RelayCommand(Continue, CanContinue);
            ControlLoaded = new RelayCommand(Loaded);
            ToggleSubStepListVisiblityCommand = new RelayCommand(ToggleSubStepListVisiblity);
        }


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Event Handling


        /// <summary>
        /// Die Instanz wird informiert über eine Änderung der Quelle.
        /// </summary>
        private void OnStepChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Ein Property der aktuellen Simulation wurde gewechselt.
        /// </summary>
        private void OnSimulationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Simulation.Instructions):
                {
                    OnPropertyChanged(nameof(Steps));
                    break;
                }
                case nameof(Simulation.CurrentStep):
                {
                    // Raises PropertyChanged. The constructor's handler then finds CurrentStep
                    // equal to SelectedStep and does not rewind.
                    SelectedStep = Simulation.CurrentStep;
                    break;
                }
                case nameof(Simulation.CurrentInstruction):
                {
                    OnPropertyChanged(nameof(CurrentInstruction));
                    // Command availability depends on CurrentStep and IsCompleted, which change
                    // with every instruction. WPF re-queries CanExecute only when asked, so this
                    // forces the buttons to update.
                    CommandManager.InvalidateRequerySuggested();
                    break;
                }

                case nameof(Simulation.TipVolume):
                {
                    OnPropertyChanged(nameof(TipVolume));
                    break;
                }
            }
        }
        #endregion
        #region Methoden

        /// <summary>
        /// Wendet die angegebene Quellkonfiguration an.
        /// </summary>
        private async Task ApplyConfig(AssistConfig config)
        {
            if (config != null)
            {
                // The simulation is rebuilt only when the configuration differs, or when it or any
                // of its steps is flagged for reset. Otherwise the existing simulation is kept and
                // rewound to the first step.
                if (Configuration == null || !Configuration.Equals(config) || Configuration.ResetSimulation ||
                    Configuration.Steps.Any(s => s.ResetSimulation))
                {
                    Configuration = config;
                    Simulation?.Dispose();

              

                    if (Configuration == null)
                    {
                        Simulation = null;
                    }
                    else
                    {
                        try
                        {
                            Simulation = new ApplicationSimulation(Configuration);
                            Simulation.PropertyChanged += OnSimulationPropertyChanged;
                        }
                        catch (Exception ex)
                        {
                            // If the build fails, Simulation stays null and the commands that
                            // check for null stay disabled.
                            Logger.Exception(ex, LogMessage.SINGLELOGMESSAGE_Exception, $"Ein Fehler in der Simulation der {config}.");
                            Simulation = null;
                        }
                    }

                    // The reset flags are cleared after the rebuild, so applying the same
                    // configuration again only rewinds. Clearing them is no change of the program.
                    Configuration.DisableChangeTracker();
                    Configuration.ResetSimulation = false;
                    Configuration.Steps.ForEach(s => s.ResetSimulation = false);
                    Configuration.EnableChangeTracker();
                }
                else
                {
                    // The rewind runs on the UI dispatcher at background priority, after pending
                    // input and rendering. Awaiting the operation waits until it has run.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Simulation?.SetStepAsStart(Configuration.Steps?.FirstOrDefault());
                    }), DispatcherPriority.Background);
                }

                OnPropertyChanged(nameof(Steps));
                OnPropertyChanged(nameof(CurrentInstruction));
                OnPropertyChanged(nameof(TipVolume));

                // After a rebuild or a rewind, the selection and the simulation's position are
                // aligned to its current step.
                SelectedStep = Simulation?.CurrentStep;
                await SkipToStep(Simulation?.CurrentStep);
            }
        }

        private void HookConfigurationChanges()
        {
            #region HookChanges

            if (Globals.Instance.CurrentConfig != null)
                foreach (var step in Globals.Instance.CurrentConfig.Steps)
                {
                    // Removing before adding keeps one subscription per step if this runs again
                    // for the same steps.
                    step.PropertyChanged -= OnStepChanged;
                    step.PropertyChanged += OnStepChanged;
                }

            // When the global configuration is replaced, playback stops and the pause marker is
            // dropped. This handler does not rebuild the simulation.
            Globals.Instance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Globals.Instance.CurrentConfig)) return;
                IsPlaying = false;
                _isInterrupted = false;
            };

            #endregion
        }

        #endregion
        #region Events


        /// <summary>
        /// Führt die Simulation fort.
        /// </summary>
        private void Play(object obj)
        {
            // After a Pause, Play only re-arms IsPlaying and returns. Otherwise one instruction is
            // executed immediately.
            IsPlaying = true;
            if (_isInterrupted)
            {
                _isInterrupted = false;
                return;
            }

            Simulation.ExecuteNextInstruction();
        }

        /// <summary>
        /// Prüft ob die Simulation fortgeführt werden kann.
        /// </summary>
        private bool CanPlay(object obj)
        {
            return !IsPlaying && Simulation != null && !Simulation.IsCompleted;
        }

        /// <summary>
        /// Führt einen Replay der Simulation durch.
        /// </summary>
        private void Replay(object obj)
        {
            // Replay rewinds to the first step. SkipToStep also resets IsPlaying.
            Stop(obj);
        }

        /// <summary>
        /// Prüft ob ein Replay der Simulation ausgeführt werden kann.
        /// </summary>
        private bool CanReplay(object obj)
        {
            return !IsPlaying && Simulation != null && Simulation.IsCompleted;
        }

        /// <summary>
        /// Pausiert die Simulation.
        /// </summary>
        private void Pause(object obj)
        {
            _isInterrupted = true;

            IsPlaying = false;
        }

        /// <summary>
        /// Prüft ob die Simulation pausiert werden kann.
        /// </summary>
        private bool CanPause(object obj)
        {
            return IsPlaying;
        }

        /// <summary>
        /// Stoppt die Simulation
        /// </summary>
        private async void Stop(object obj)
        {
            // Stop rewinds to the first step and keeps the simulation. With no steps it does
            // nothing.
            if (Steps?.Any() == true)
                await SkipToStep(Steps.First());
        }

        /// <summary>
        /// Prüft ob die Simulation gestoppt werden kann.
        /// </summary>
        private bool CanStop(object obj)
        {
            return IsPlaying;
        }

        /// <summary>
        /// Überspringt solange Instruktionen, bis die vorherige Instruktion in der Quelle 
        /// erreicht wird.
        /// </summary>
        private async void SkipToPreviousStep(object obj)
        {
            var currentStep = SelectedStep;

            // Walks the step list backwards to the entry before the current selection. Example:
            // Steps [A, B, C] with C selected gives reversed [C, B, A], Skip(1) leaves [B, A], and
            // B is chosen.
            var step = Steps.AsEnumerable().Reverse().SkipWhile(s => s != currentStep).Skip(1).First();
            await SkipToStep(step);
        }

        /// <summary>
        /// Prüft, ob die vorherige Instruktion in der Quelle erreicht werden kann.
        /// </summary>
        private bool CanSkipToPreviousStep(object obj)
        {
            // Disabled while the current step is the step of the first instruction.
            return Simulation != null && Simulation.Instructions.Any() &&
                   Simulation.CurrentStep != Simulation.Instructions.First().Step;
        }

        /// <summary>
        /// Überspringt solange Instruktionen, bis die nächste Instruktion in der Quelle 
        /// erreicht wird. 
        /// </summary>
        private async void SkipToNextStep(object obj)
        {
            var currentStep = SelectedStep;

            // Takes the entry after the first match of the current selection. Example: Steps [A,
            // B, C] with A selected gives B.
            var step = Steps.SkipWhile(s => s != currentStep).Skip(1).First();
            await SkipToStep(step);
        }

        /// <summary>
        /// Prüft, ob die nächste Instruktion in der Quelle erreicht werden kann.
        /// </summary>
        private bool CanSkipToNextStep(object obj)
        {
            // Disabled while the current step is the step of the last instruction.
            return Simulation != null && Simulation.Instructions.Any() &&
                   Simulation.CurrentStep != Simulation.Instructions.Last().Step;
        }

        /// <summary>
        /// Runs on the UI dispatcher and always stops playback. A null step only stops playback and
        /// leaves the position unchanged.
        /// </summary>
        private async Task SkipToStep(Step step)
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsPlaying = false;
                _isInterrupted = false;

                if (step != null)
                {
                    Simulation.SetStepAsStart(step);
                    SelectedStep = step;
                }
                
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Setzt den Durchlauf der Simulation fort.
        /// </summary>
        private void Continue(object obj)
        {
            // A completed simulation ends playback instead of executing further instructions.
            if (Simulation.IsCompleted)
            {
                IsPlaying = false;
                return;
            }

            Simulation.ExecuteNextInstruction();
        }

        /// <summary>
        /// Prüft ob die Simulation fortgeführt werden kann.
        /// </summary>
        private bool CanContinue(object obj)
        {
            // Available only while playing.
            return IsPlaying && Simulation != null;
        }

        /// <summary>
        /// Reagiert auf das Laden des Windows.
        /// </summary>
        /// <param name="obj"></param>
        private async void Loaded(object obj)
        {
            await ApplyConfig(Globals.Instance.CurrentConfig);
        }

        /// <summary>
        /// Ändert Visibility der SubStepList
        /// </summary>
        /// <param name="obj"></param>
        private void ToggleSubStepListVisiblity(object obj)
        {
            ShowSubStepList = ShowSubStepList == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }
        #endregion


        /// <summary>
        /// Gibt die Ressourcen eines Simulation Objektes frei.
        /// </summary>
        public void Dispose()
        {
            // Subscribers are removed first, so the null assignments below raise no notifications.
            // This also detaches the constructor's handler, so clearing SelectedStep does not
            // start a rewind.
            PropertyChanged = null;
            Configuration = null;
            Simulation.DisposeIfNotNull();
            Simulation = null;
            SelectedStep = null;
        }
    }
}
