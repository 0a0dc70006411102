/*
 * Turns a repeat-dispense step into a flat list of robot instructions in which one aspiration at
 * the source serves several targets in turn. CreateInstructions splits the targets into passes
 * whose summed volume, plus the first and last dispense volumes, fits Pipette.MaxVolume. For each
 * pass it emits tip handling, a move to the source, an optional mix, the aspiration, an optional
 * first dispense back into the source, then a dispense per target with optional mix and tip touch,
 * and an optional last dispense. Whether a tip is mounted is passed in and returned through
 * hasTip, so tip state carries from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;

namespace ASSIST_Plus.Simulation.Factories
{
    public class RepeatDispenseInstructionFactory : InstructionFactoryBase
    {
        /// <exception cref="ArgumentException">Type is not <see cref="StepTypes.RepeatDispense" />.</exception>
        public RepeatDispenseInstructionFactory(AssistConfig config, Step step) : base(config, step)
        {
            // Fails at construction for any other step type, before instructions are requested.
            if (Step.Type != StepTypes.RepeatDispense)
            {
                throw new ArgumentException("Ungültiger Step-Typ.", "step");
            }
        }
        
        protected Pipette Pipette => Config.Pipette;
        protected Tip Tip => Config.Tip;

        /// <summary>
        /// hasTip tells whether a tip is mounted when the step starts; the returned bool gives the
        /// state after the step.
        /// </summary>
        public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
        {
            var source = Step.GetSource(Deck);
            // A null target list becomes an empty one, so an empty step skips the loop and can
            // only emit the AfterStep eject.
            var targets = Step.GetTargetsWithVolume(Deck)?.ToList() ?? new List<Tuple<PipettePosition, int>>();
            // Without a source nothing is emitted and the tip state comes back unchanged.
            if (source == null || targets == null)
            {
                return Tuple.Create(Enumerable.Empty<IInstruction>(), hasTip);
            }
            var sourceChannels = Config.GetSourceChannels(Step);
            var targetChannels = Config.GetTargetChannels(Step);
            var lastDispenseType = Step.GetLastDispenseType();
            var firstDispenseVolume = Step.GetFirstDispenseVolume();
            var lastDispenseVolume = Step.GetLastDispenseVolume();
            var aspirationLeveling = Step.GetAspirationLeveling();
            var dispenseLeveling = Step.GetDispenseLeveling();
            var sourceMix = Step.GetSourceMixConfiguration();
            var sourceMixLeveling = Step.GetSourceMixLeveling();
            var targetMix = Step.GetTargetMixConfiguration();
            var targetMixLeveling = Step.GetTargetMixLeveling();
            var tipTouch = Step.GetTipTouch();
            var tipChange = Step.GetTipChange();
            var instructions = new List<IInstruction>();

            // Working copy that each pass shrinks; targets keeps the original order for the index
            // lookups below.
            var remainingTargets = targets.ToList();
            while (remainingTargets.Any())
            {
                // Maximales Volumen das in diesem Durchgang aspiriert wird.
                var volume = firstDispenseVolume + lastDispenseVolume;
                // Targets in diesem Durchgang ausgewählt.
                // Aktuelles Target muss sich an erster Stelle befinden.
                var first = true;

                // Takes a prefix of the remaining targets while the running volume stays within
                // Pipette.MaxVolume. For example, with MaxVolume 200, first and last volumes of 10
                // each and four targets of 50, the volume goes to 70, 120 and 170, then 220 would
                // exceed the limit, so three targets are taken and the fourth waits. With
                // DispenseType set, each pass takes exactly one target whatever its volume.
                var current = remainingTargets.TakeWhile(t =>
                {
                    if (tipChange.DispenseType)
                    {
                        if (first)
                        {
                            volume += t.Item2;
                            first = false;
                            return true;
                        }
                        return false;
                    }

                    // Wenn Ziel zu dem eingestellten Volumen hinzugefügt wird sind noch Spitzen verfügbar.
                    if (volume + t.Item2 <= Pipette.MaxVolume)
                    {
                        first = false;
                        volume += t.Item2;
                        return true;
                    }
                    else
                    {
                        // Wenn die gesamt benötigte Menge nicht von einer Spitze aufgenommen werden kann,
                        // aber diese Menge noch nicht abgearbeitet wurde, Log-File informieren.
                        if (first && t.Item2 <= Pipette.MaxVolume)
                        {
                            // Reached only when the head target fits a tip by itself but not
                            // together with the first and last dispense volumes.
                            Logger.Write(LogLevel.Debug, LogMessage.INSTRUCTION_RepeatDispense_VolumeExceedsTip);
                        }
                        // Nicht zum aktuellen aspirat-Volumen hinzufügen.
                        return false;
                    }
                }).ToList();

                // An empty pass means the head target can never be taken, for example 190 with
                // MaxVolume 200 and first plus last 20, so the loop stops rather than repeating
                // forever, and the targets still left stay unserved.
                if (current.Count == 0 && remainingTargets.Any())
                {
                    Logger.Write(LogLevel.Error, LogMessage.INSTRUCTION_NoDispenseTargetAvailable);
                    break;
                }

                // Except compares by equality and returns distinct elements, so any target equal
                // to one in this pass is removed too.
                remainingTargets = remainingTargets.Except(current).ToList();

                // Spitze muss geladen sein.
                if (hasTip && tipChange.TipChange == TipChangeType.TipChange_ModeA)
                {
                    // Mode A ejects before every pass, so each aspiration starts with a fresh tip.
                    instructions.Add(new EjectTipInstruction());
                    hasTip = false;
                }
                if (!hasTip)
                {
                    // Loads a tip whenever none is mounted: at the start, after a Mode A eject, or
                    // after the Mode B eject of the previous pass.
                    instructions.Add(new LoadTipInstruction());
                    hasTip = true;
                }

                // Zur Quelle fahren.
                instructions.Add(new MoveToInstruction(source, sourceChannels));
                // Optionales mixen unter Angabe von Leveling Werten.
                if (sourceMix != null)
                {
                    // Mix leveling is matched by the source's column and row; if nothing matches,
                    // the leveling is null.
                    var sourceLeveling = sourceMixLeveling.FirstOrDefault(l => l.Well.Item1 == source.Column && l.Well.Item2 == source.Row);
                    instructions.Add(new MixInstruction(source, sourceChannels, sourceLeveling, sourceMix));
                }

                // Aspirieren mit anschließendem first-aspirate dispense.
                var firstTargetIndex = targets.IndexOf(current.FirstOrDefault());
                // Aspiration leveling is indexed by position in the full target list. The pass's
                // first target supplies the start height and its last target the end height; an
                // index outside the list, including -1, gives null and therefore height 0.
                var lastTargetIndex = targets.IndexOf(current.LastOrDefault());
                var startHeight = aspirationLeveling.ElementAtOrDefault(firstTargetIndex)?.StartHeight ?? 0;
                var endHeight = aspirationLeveling.ElementAtOrDefault(lastTargetIndex)?.EndHeight ?? 0;
                // Its Reverse swaps start and end heights for dispensing back into the source.
                var sourceAspirationLeveling = new LevelingConfiguration(null, startHeight, endHeight);
                // The pass total includes the first and last dispense volumes, for example 170 in
                // the case above.
                instructions.Add(new AspirateInstruction(source, sourceChannels, volume, sourceAspirationLeveling));
                // First-aspirate dispense mit reversiertem Aspiration Leveling.
                if (firstDispenseVolume > 0)
                {
                    instructions.Add(new DispenseInstruction(source, sourceChannels, firstDispenseVolume, sourceAspirationLeveling?.Reverse()));
                }

                foreach (var target in current)
                {
                    // Zum Ziel fahren.
                    instructions.Add(new MoveToInstruction(target.Item1, targetChannels));
                    // Dispensieren unter Angabe von Leveling werten.
                    var dispenseleveling = dispenseLeveling.FirstOrDefault(l => l.Well.Item1 == target.Item1.Column && l.Well.Item2 == target.Item1.Row);
                    // The last argument is true only when neither a mix nor a tip touch follows
                    // this dispense.
                    instructions.Add(new DispenseInstruction(target.Item1, targetChannels, target.Item2, dispenseleveling, (tipTouch.Type == TipTouchType.None) && (targetMix == null)));
                    if (targetMix != null)
                    {
                        var targetLeveling = targetMixLeveling.FirstOrDefault(l => l.Well.Item1 == target.Item1.Column && l.Well.Item2 == target.Item1.Row);
                        instructions.Add(new MixInstruction(target.Item1, targetChannels, targetLeveling, targetMix, tipTouch.Type == TipTouchType.None));
                    }
                    // Optionales Tip-Touch.
                    if (tipTouch.Type != TipTouchType.None)
                    {
                        instructions.Add(new TipTouchInstruction(target.Item1, targetChannels, tipTouch));
                    }
                }

                // For Tip the last volume stays in the tip; for Source it goes back with the
                // reversed aspiration leveling; any other value throws.
                if (lastDispenseVolume > 0)
                {
                    switch (lastDispenseType)
                    {
                        case LastDispenseType.Tip:
                            // Do nothing.
                            break;
                        case LastDispenseType.Source:
                            // Zurück zur Quelle fahren.
                            instructions.Add(new MoveToInstruction(source, sourceChannels));
                            instructions.Add(new DispenseInstruction(source, sourceChannels, lastDispenseVolume, sourceAspirationLeveling?.Reverse()));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException($"Unbekannter {nameof(LastDispenseType)}: {lastDispenseType}.");
                    }
                }

                // Auswerfen zwischen den Loops bei Mode B.
                if (tipChange.TipChange == TipChangeType.TipChange_ModeB) {
                    // Mode B ejects after every pass, so each later pass loads a new tip and the
                    // step ends with hasTip false.
                    instructions.Add(new EjectTipInstruction());
                    hasTip = false;
                }
            }

            // Auswerfen am Ende nach dem Step.
            if(hasTip && tipChange.TipChange == TipChangeType.TipChange_AfterStep) {
                // AfterStep ejects once after all passes; with Never, a mounted tip is kept and
                // reported as true.
                instructions.Add(new EjectTipInstruction());
                hasTip = false;
            }

            return Tuple.Create<IEnumerable<IInstruction>, bool>(instructions, hasTip);
        }
    }
}
