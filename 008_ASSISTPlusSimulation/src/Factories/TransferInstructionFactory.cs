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
    /// Represents a factory which creates instructions for a <see cref="StepTypes.Transfer"/> step.
    /// </summary>
    public class TransferInstructionFactory : InstructionFactoryBase
    {
        #region Constructor
        /// <summary>
        /// Erzeugt eine neue Instanz des <see cref="TransferInstructionFactory"/>-Typs.
        /// </summary>
        public TransferInstructionFactory(AssistConfig config, Step step)
            : base(config, step)
        {
            // Any step type other than Transfer is rejected, so the rest of the class can assume
            // transfer settings.
            if (Step.Type != StepTypes.Transfer)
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
            var sources = Step.GetSourcesWithVolume(Deck);
            var targets = Step.GetTargets(Deck);

            // If either list is null, nothing is generated and the tip state passes through
            // unchanged.
            if (sources == null || targets == null)
                return Tuple.Create(Enumerable.Empty<IInstruction>(), hasTip);

            var sourceChannels = Config.GetSourceChannels(Step);
            var targetChannels = Config.GetTargetChannels(Step);

            var levelingsAspirate = Step.GetAspirationLeveling();
            var levelingDispense = Step.GetDispenseLeveling();

            var sourceMix = Step.GetSourceMixConfiguration();
            var sourceMixLeveling = Step.GetSourceMixLeveling();

            var targetMix = Step.GetTargetMixConfiguration();
            var targetMixLeveling = Step.GetTargetMixLeveling();

            var tipTouch = Step.GetTipTouch();

            var tipChange = Step.GetTipChange();

            var instructions = new List<IInstruction>();

            // Zip pairs sources and targets by position and stops at the shorter list, so surplus
            // sources or targets are skipped silently.
            foreach (var pair in sources.Zip(targets, Tuple.Create))
            {
                var source = pair.Item1.Item1;
                var volume = pair.Item1.Item2;
                var target = pair.Item2;

                if (!hasTip)
                {
                    instructions.Add(new LoadTipInstruction());
                    hasTip = true;
                }

                instructions.Add(new MoveToInstruction(source, sourceChannels));

                // Source mixing before aspiration happens only when a source mix configuration
                // exists.
                if (sourceMix != null)
                {
                    var leveling = sourceMixLeveling.FirstOrDefault(l => l.Well.Item1 == source.Column && l.Well.Item2 == source.Row);
                    instructions.Add(new MixInstruction(source, sourceChannels, leveling, sourceMix, false));
                }

                var levelingAspirate = levelingsAspirate.FirstOrDefault(l => l.Well.Item1 == source.Column && l.Well.Item2 == source.Row);
                instructions.Add(new AspirateInstruction(source, sourceChannels, volume, levelingAspirate, true));

                instructions.Add(new MoveToInstruction(target, targetChannels));

                var levelingDispens = levelingDispense.FirstOrDefault(l => l.Well.Item1 == target.Column && l.Well.Item2 == target.Row);
                // The last flag is true only when neither a target mix nor a tip touch follows the
                // dispense, so that it is set on the final liquid action at the target.
                instructions.Add(new DispenseInstruction(target, targetChannels, volume, levelingDispens, tipTouch.Type == TipTouchType.None && targetMix == null));

                if (targetMix != null)
                {
                    var leveling = targetMixLeveling.FirstOrDefault(l => l.Well.Item1 == target.Column && l.Well.Item2 == target.Row);
                    // After a target mix the flag is set only when no tip touch follows, which
                    // keeps it on whichever action comes last.
                    instructions.Add(new MixInstruction(target, targetChannels, leveling, targetMix, tipTouch.Type == TipTouchType.None));
                }

                if (tipTouch.Type != TipTouchType.None)
                {
                    instructions.Add(new TipTouchInstruction(target, targetChannels, tipTouch));
                }

                // In ModeA each source/target pair gets its own tip, which prevents carry-over
                // between pairs.
                if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
                {
                    instructions.Add(new EjectTipInstruction());
                    hasTip = false;
                }
            }

            // AfterStep keeps one tip for all pairs and ejects it once at the end.
            if (tipChange.TipChange == TipChangeType.TipChange_AfterStep)
            {
                instructions.Add(new EjectTipInstruction());
                hasTip = false;
            }

            return Tuple.Create(instructions.AsEnumerable(), hasTip);
        }
        #endregion
    }
}
