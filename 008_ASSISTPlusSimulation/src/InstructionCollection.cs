using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Simulation
{
    /// <summary>
    /// This is a read-only collection of instruction for the steps
    /// </summary>
    public class InstructionCollection : IReadOnlyCollection<IInstruction>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The instructions
        /// </summary>
        private readonly ReadOnlyCollection<IInstruction> _instructions;

        /// <summary>
        /// The step
        /// </summary>
        private ASSIST_Plus.Library.Steps.Step step;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstructionCollection"/> class.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="instructions">The instructions.</param>
        /// <param name="insertNoOerationInstruction">if set to <c>true</c> [insert no operation instruction].</param>
        public InstructionCollection(Library.Steps.Step step, IEnumerable<IInstruction> instructions, bool insertNoOerationInstruction = true)
        {
            // No handler can be attached yet, so this raises no visible event.
            this.Step = step;

            // The list is copied before any insert, so the caller's sequence is left unchanged and
            // read only once.
            var instructionsList = instructions.ToList();

            // The first element alone is checked, so a no-op further down still gets a new one put
            // in front. Empty input gets just the no-op, for a Count of 1. Three instructions
            // without a leading no-op give a Count of 4.
            if (instructionsList.FirstOrDefault() is NoOperationInstruction == false && insertNoOerationInstruction == true)
                instructionsList.Insert(0, new NoOperationInstruction());

            // The wrapped list is never exposed, so the contents stay fixed.
            this._instructions = instructionsList.AsReadOnly();
        }

        /// <summary>
        /// Gets the step.
        /// </summary>
        /// <value>
        /// The step.
        /// </value>
        public Library.Steps.Step Step
        {
            get
            {
                return this.step;
            }
            private set
            {
                // No event is raised when the step stays the same. This works with nulls, so a
                // second Dispose raises nothing.
                if (Equals(this.step, value))
                    return;

                this.step = value;
                OnPropertyChanged(nameof(this.Step));
            }
        }

        /// <summary>
        /// Gets the total lines
        /// </summary>
        /// <value>
        /// The total lines
        /// </value>
        public int Count
        {
            get { return this._instructions.Count; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<IInstruction> GetEnumerator()
        {
            return _instructions.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The step is cleared before the instructions are released, so PropertyChanged
            // listeners see null before the instructions go away.
            Step = null;
            this._instructions.DisposeList();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
