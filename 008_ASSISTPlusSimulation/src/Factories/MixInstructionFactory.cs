using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Simulation.Factories
{
    /// <summary>
    /// Represents a factory which creates instructions for a <see cref="StepTypes.Mix"/> step.
    /// </summary>
    public class MixInstructionFactory : InstructionFactoryBase
    {
        #region Constructor
        /// <summary>
        /// Erzeugt eine neue Instanz des <see cref="MixInstructionFactory"/>-Typs.
        /// </summary>
        public MixInstructionFactory(AssistConfig config, Step step)
            : base(config, step)
        {
            // The base constructor has already stored the step, so the type check runs on Step;
            // any other step type is rejected here rather than producing wrong instructions later.
            if (Step.Type != StepTypes.Mix)
                throw new ArgumentException("Ungültiger Step-Typ.", nameof(step));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Ruft die <see cref="Pipette"/> ab, die mit der Erstellung verwendet werden darf.
        /// </summary>
        protected Pipette Pipette => Config.Pipette;
        /// <summary>
        /// Ruft die <see cref="Tip"/> ab, die mit der Erstellung verwendet werden darf.
        /// </summary>
        protected Tip Tip => Config.Tip;
        #endregion

        #region IInstructionFactory
        /// <summary>
        /// <para>
        /// Erstellt die <see cref="IInstruction"/>-Liste für die Konfiguration des Assists.
        /// Diese werden im Folgenden simuliert.
        /// </para>
        /// <para>
        /// Die Arbeitswege werden ebenfalls in diesem Arbeitsschritt angegeben.
        /// </para>
        /// </summary>
        /// <param name="hasTip"><c>True</c>, wenn das Array bereits über einen aufgesteckten Tip verfügt,
        /// andernfalls <c>False</c>.</param>
        /// <returns><see cref="IInstruction"/>-Liste für die Simulation, und ob das Array nach Abschluss dieses
        /// Arbeitsschritts noch einen Tip aufgesteckt hat.</returns>
        public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
        {
            // A null target list yields no instructions and passes the incoming tip state through
            // unchanged.
            var targets = Step.GetTargets(Deck);
            if (targets == null)
                return Tuple.Create(Enumerable.Empty<IInstruction>(), hasTip);

            var targetChannels = Config.GetTargetChannels(Step);
            var mix = Step.GetTargetMixConfiguration();
            var mixLeveling = Step.GetTargetMixLeveling();
            var tipTouch = Step.GetTipTouch();

            var tipChange = Step.GetTipChange();

            var instructions = new List<IInstruction>();

            foreach (var target in targets)
            {
                // A tip is loaded only when none is mounted, so a tip left on by the previous step
                // is reused for the first target.
                if (!hasTip)
                {
                    instructions.Add(new LoadTipInstruction());
                    hasTip = true;
                }

                instructions.Add(new MoveToInstruction(target, targetChannels));

                // Leveling is matched to the well by column and row; when no entry matches,
                // FirstOrDefault passes null to the mix instruction. With mixing off there is no
                // mix configuration and so no mix instruction.
                var leveling = mixLeveling.FirstOrDefault(l => l.Well.Item1 == target.Column && l.Well.Item2 == target.Row);
                if (mix != null)
                    instructions.Add(new MixInstruction(target, targetChannels, leveling, mix, true));

                // In ModeA the tip is ejected after every target, so the next target loads a fresh
                // one.
                if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
                {
                    instructions.Add(new EjectTipInstruction());
                    hasTip = false;
                }
            }

            // With AfterStep the tip is ejected once after all targets; this still adds an eject
            // when the target list was empty and no tip was mounted.
            if (tipChange.TipChange == TipChangeType.TipChange_AfterStep)
            {
                instructions.Add(new EjectTipInstruction());
                hasTip = false;
            }

            // The returned flag tells the next step whether a tip is still mounted.
            return Tuple.Create(instructions.AsEnumerable(), hasTip);
        }
        #endregion
    }
}
