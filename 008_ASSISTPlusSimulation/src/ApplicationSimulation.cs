using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Factories;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Simulation
{
    /// <summary>
    /// Simuliert eine <see cref="AssistConfig"/>: erstellt je <see cref="Step"/> eine
    /// <see cref="InstructionCollection"/> und führt deren Instruktionen nacheinander aus.
    /// </summary>
    public class ApplicationSimulation : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Index der <see cref="InstructionCollection"/> und der Instruktion darin, die gerade ausgeführt ist.
        /// </summary>
        private int _collectionIndex;
        private int _instructionIndex;

        private ReadOnlyCollection<InstructionCollection> _instructions;
        private Step _currentStep;
        private IInstruction _currentInstruction;
        private int _tipVolume;

        /// <summary>
        /// Erstellt die Instruktionen aller Steps der Konfiguration und setzt die Simulation auf den ersten Step.
        /// </summary>
        /// <param name="config">Die zu simulierende Konfiguration.</param>
        public ApplicationSimulation(AssistConfig config)
        {
            if (config is null) throw new ArgumentNullException(nameof(config));

            var collections = new List<InstructionCollection>();
            // Whether a tip is mounted is handed from step to step.
            var hasTip = false;
            foreach (var step in config.Steps)
            {
                var factory = CreateInstructionFactory(config, step);
                if (factory == null)
                    continue;

                // Building the instructions must not record edits on the step.
                step.DisableChangeTracker();
                try
                {
                    var result = factory.CreateInstructions(hasTip);
                    hasTip = result.Item2;
                    collections.Add(new InstructionCollection(step, result.Item1));
                }
                finally
                {
                    step.EnableChangeTracker();
                }
            }

            Instructions = collections.AsReadOnly();
            SetStepAsStart(collections.FirstOrDefault()?.Step);
        }

        #region Properties

        /// <summary>
        /// Die Instruktionen je Step, in der Reihenfolge der Steps.
        /// </summary>
        public ReadOnlyCollection<InstructionCollection> Instructions
        {
            get => _instructions;
            private set
            {
                if (Equals(_instructions, value)) return;
                _instructions = value;
                OnPropertyChanged(nameof(Instructions));
            }
        }

        /// <summary>
        /// Der Step der aktuellen Instruktion.
        /// </summary>
        public Step CurrentStep
        {
            get => _currentStep;
            private set
            {
                if (Equals(_currentStep, value)) return;
                _currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
            }
        }

        /// <summary>
        /// Die zuletzt ausgeführte Instruktion; am Anfang eines Steps dessen <see cref="NoOperationInstruction"/>.
        /// </summary>
        public IInstruction CurrentInstruction
        {
            get => _currentInstruction;
            private set
            {
                if (Equals(_currentInstruction, value)) return;
                _currentInstruction = value;
                OnPropertyChanged(nameof(CurrentInstruction));
            }
        }

        /// <summary>
        /// Das Volumen in der Spitze nach der aktuellen Instruktion, in 0,01 µl.
        /// </summary>
        public int TipVolume
        {
            get => _tipVolume;
            private set
            {
                if (_tipVolume == value) return;
                _tipVolume = value;
                OnPropertyChanged(nameof(TipVolume));
            }
        }

        /// <summary>
        /// <c>true</c>, wenn die letzte Instruktion des letzten Steps ausgeführt ist oder es keine gibt.
        /// </summary>
        public bool IsCompleted => Instructions.Count == 0 ||
                                   (_collectionIndex == Instructions.Count - 1 && _instructionIndex >= Instructions[_collectionIndex].Count - 1);

        #endregion

        #region Methods

        /// <summary>
        /// Führt die nächste Instruktion aus; über das Ende eines Steps hinaus die erste des nächsten Steps.
        /// Nach der letzten Instruktion geschieht nichts mehr.
        /// </summary>
        public void ExecuteNextInstruction()
        {
            if (IsCompleted)
                return;

            if (_instructionIndex < Instructions[_collectionIndex].Count - 1)
            {
                _instructionIndex++;
            }
            else
            {
                _collectionIndex++;
                _instructionIndex = 0;
            }

            var collection = Instructions[_collectionIndex];
            var instruction = collection.ElementAt(_instructionIndex);

            CurrentStep = collection.Step;
            CurrentInstruction = instruction;
            // Set after the instruction, so a view animating the instruction starts from the old volume.
            TipVolume = GetTipVolume(TipVolume, instruction);
            OnPropertyChanged(nameof(IsCompleted));
        }

        /// <summary>
        /// Setzt die Simulation an den Anfang des angegebenen Steps; die Spitze enthält dann das Volumen,
        /// das die vorherigen Steps in ihr lassen. Ein Step ohne Instruktionen ändert nichts.
        /// </summary>
        public void SetStepAsStart(Step step)
        {
            var index = Instructions.Select(c => c.Step).ToList().IndexOf(step);
            if (step == null || index < 0)
                return;

            _collectionIndex = index;
            _instructionIndex = 0;

            CurrentStep = step;
            // Set before the instruction, so a view drawing the instruction sees the start volume.
            TipVolume = Instructions.Take(index).SelectMany(c => c).Aggregate(0, GetTipVolume);
            CurrentInstruction = Instructions[index].First();
            OnPropertyChanged(nameof(IsCompleted));
        }

        /// <summary>
        /// Das Volumen in der Spitze nach der Instruktion: Aspirieren fügt hinzu, Dispensieren nimmt weg,
        /// Abwerfen leert die Spitze.
        /// </summary>
        private static int GetTipVolume(int tipVolume, IInstruction instruction)
        {
            switch (instruction)
            {
                case AspirateInstruction aspirate:
                    return tipVolume + aspirate.Volume;
                case DispenseInstruction dispense:
                    return Math.Max(0, tipVolume - dispense.Volume);
                case EjectTipInstruction _:
                    return 0;
                default:
                    return tipVolume;
            }
        }

        /// <summary>
        /// Erstellt die Fabrik für den Typ des Steps; <c>null</c> für Steps, die kein Pipettierschritt sind.
        /// </summary>
        /// <param name="config">Die Konfiguration, die den Step enthält.</param>
        /// <param name="step">Der Step.</param>
        public static IInstructionFactory CreateInstructionFactory(AssistConfig config, Step step)
        {
            switch (step?.Type)
            {
                case StepTypes.Transfer:
                    return new TransferInstructionFactory(config, step);
                case StepTypes.RepeatDispense:
                    return new RepeatDispenseInstructionFactory(config, step);
                case StepTypes.Dilute:
                    return new DiluteInstructionFactory(config, step);
                case StepTypes.MultiAspirate:
                    return new MultiAspirateInstructionFactory(config, step);
                case StepTypes.Mix:
                    return new MixInstructionFactory(config, step);
                case StepTypes.Delay:
                    return new DelayInstructionFactory(config, step);
                case StepTypes.Message:
                    return new MessageInstructionFactory(config, step);
                case StepTypes.ManualFilling:
                case StepTypes.ManualFilling_First:
                    return new ManualFillingInstructionFactory(config, step);
                // Steps of the method without pipetting show in the simulation without instructions.
                case StepTypes.Marker:
                case StepTypes.LegacyMarker:
                case StepTypes.Dispense:
                    return new DummyInstructionFactory(config, step);
                default:
                    return null;
            }
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Gibt die Instruktionen frei; danach meldet die Simulation keine Änderungen mehr.
        /// </summary>
        public void Dispose()
        {
            PropertyChanged = null;
            _instructions?.DisposeList();
            _instructions = new ReadOnlyCollection<InstructionCollection>(new List<InstructionCollection>());
            _currentStep = null;
            _currentInstruction = null;
            _tipVolume = 0;
        }
    }
}
