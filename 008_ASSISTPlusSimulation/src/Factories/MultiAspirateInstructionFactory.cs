/*
 * Builds the simulated instruction list for a multi-aspirate step, in which liquid from several
 * source wells is gathered into one tip and dispensed together into a single target.
 * CreateInstructions splits the ordered sources into groups. For each group it loads a tip if
 * needed, optionally mixes and then aspirates at every source, and moves to the target for one
 * combined dispense. An optional tip touch and tip ejection follow each group. The returned flag
 * carries the tip state on to the next step's factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Simulation.Enums;

namespace ASSIST_Plus.Simulation.Factories
{
    /// <summary>
    /// Represents a factory which creates instructions for a <see cref="StepTypes.MultiAspirate"/> step.
    /// </summary>
    public class MultiAspirateInstructionFactory : InstructionFactoryBase
    {
        #region Constructor
        /// <summary>
        /// Erzeugt eine neue Instanz des <see cref="MultiAspirateInstructionFactory"/>-Typs.
        /// </summary>
        public MultiAspirateInstructionFactory(AssistConfig config, Step step)
            : base(config, step)
        {
            // Rejects any step of another type, so CreateInstructions can rely on the
            // multi-aspirate getters of Step.
            if (Step.Type != StepTypes.MultiAspirate)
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
        /// Creates the <see cref="IInstruction"/> list for the assist configuration.
        /// This will be simulated later.
        /// </para>
        /// <para>
        /// The working paths are also specified in this work step.
        /// </para>
        /// </summary>
        /// <param name="hasTip"><c>True</c>, wenn das Array bereits über einen aufgesteckten Tip verfügt,
        /// andernfalls <c>False</c>.</param>
        /// <returns><see cref="IInstruction"/>-Liste für die Simulation, und ob das Array nach Abschluss dieses
        /// Arbeitsschritts noch einen Tip aufgesteckt hat.</returns>
        public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
        {
            // A null source list becomes an empty list, so the grouping loop then runs zero times.
            var sources = Step.GetSourcesWithVolume(Deck)?.ToList() ?? new List<Tuple<PipettePosition, int>>();
            var target = Step.GetTarget(Deck);

            // Without a target no instructions are produced, and the incoming tip state is passed
            // through unchanged.
            if (sources == null || target == null)
                return Tuple.Create(Enumerable.Empty<IInstruction>(), hasTip);

            var sourceChannels = Config.GetSourceChannels(Step);
            var targetChannels = Config.GetTargetChannels(Step);

            var levelingAspirate = Step.GetAspirationLeveling();
            var levelingDispense = Step.GetDispenseLeveling();

            var sourceMix = Step.GetSourceMixConfiguration();
            var sourceMixLeveling = Step.GetSourceMixLeveling();

            var tipTouch = Step.GetTipTouch();

            var tipChange = Step.GetTipChange();

            var instructions = new List<IInstruction>();

            var remainingSources = sources.ToList();

            while (remainingSources.Any())
            {
                if (!hasTip)
                {
                    instructions.Add(new LoadTipInstruction());
                    hasTip = true;
                }

                // The volume and first flag are reset for each group and captured by the TakeWhile
                // predicate below, which runs at once through ToList.
                var volume = 0;

                var first = true;
                var currentSources = remainingSources.TakeWhile(t =>
                {
                    if (tipChange.DispenseType)
                    {
                        // Don't do another multi-aspirate within one tip, when dispense off
                        if (first)
                        {
                            volume += t.Item2;
                            first = false;
                            return true;
                        }

                        return false;
                    }

                    // Sources are taken in order until the next one would exceed the pipette's
                    // maximum. For example, with MaxVolume 200 and volumes 80, 100 and 50, the
                    // group is 80 and 100 (180), and 50 starts the next group.
                    if (volume + t.Item2 > Pipette.MaxVolume)
                        return false;

                    volume += t.Item2;
                    return true;
                }).ToList();

                // An empty group means the first remaining source alone exceeds MaxVolume. A
                // warning is logged and the loop stops, so that source and all later ones get no
                // instructions.
                if (currentSources.Count == 0 && remainingSources.Any())
                {
                    Logger.Write(LogLevel.Warning, LogMessage.INSTRUCTION_VolumeToHigh);
                    break;
                }

                // The grouped sources are removed so that the next iteration starts with the first
                // source not yet aspirated.
                remainingSources = remainingSources.Except(currentSources).ToList();

                foreach (var source in currentSources)
                {
                    instructions.Add(new MoveToInstruction(source.Item1, sourceChannels));

                    if (sourceMix != null)
                    {
                        // Mix leveling is matched to the well by column and row. FirstOrDefault
                        // yields null when no entry matches.
                        var leveling = sourceMixLeveling.FirstOrDefault(l => l.Well.Item1 == source.Item1.Column && l.Well.Item2 == source.Item1.Row);
                        instructions.Add(new MixInstruction(source.Item1, sourceChannels, leveling, sourceMix, false));
                    }

                    var levelingAspiration = levelingAspirate.FirstOrDefault(l => l.Well.Item1 == source.Item1.Column && l.Well.Item2 == source.Item1.Row);
                    // Each source is aspirated with its own volume, while the tip keeps what it
                    // already holds.
                    instructions.Add(new AspirateInstruction(source.Item1, sourceChannels, source.Item2, levelingAspiration, true));
                }

                instructions.Add(new MoveToInstruction(target, targetChannels));

                // Dispense leveling is looked up by each source's position in the full source
                // list, not by well. The start height comes from the group's first source and the
                // end height from its last, and a missing entry gives 0.
                var firstIndex = sources.IndexOf(currentSources.FirstOrDefault());
                var lastIndex = sources.IndexOf(currentSources.LastOrDefault());
                var dispenseLeveling = new LevelingConfiguration(null,
                    levelingDispense.ElementAtOrDefault(firstIndex)?.StartHeight ?? 0,
                    levelingDispense.ElementAtOrDefault(lastIndex)?.EndHeight ?? 0);

                // One dispense delivers the group's summed volume. The final flag is true only
                // when no tip touch follows.
                instructions.Add(new DispenseInstruction(target, targetChannels, volume, dispenseLeveling, tipTouch.Type == TipTouchType.None));

                if (tipTouch.Type != TipTouchType.None)
                {
                    instructions.Add(new TipTouchInstruction(target, targetChannels, tipTouch));
                }

                // In ModeA the tip is ejected after every group, so the next group loads a fresh
                // one.
                if (hasTip && tipChange.TipChange == TipChangeType.TipChange_ModeA)
                {
                    instructions.Add(new EjectTipInstruction());
                    hasTip = false;
                }
            }

            // AfterStep ejects once after all groups. This also happens when no group was produced
            // or when the loop stopped early.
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
