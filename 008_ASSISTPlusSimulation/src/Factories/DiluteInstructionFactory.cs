/*
 * Expands a Dilute step into a sequence of pipetting instructions. Liquid is drawn from the source
 * once, and then each target in turn receives its volume. The liquid for the next target is taken
 * from the target just filled, either with the same tip or, in ModeA tip change, after a fresh tip
 * is loaded. After the loop the last target can be aspirated once more and kept in the tip or sent
 * to waste, and a final eject can follow. The tip flag is updated along the way and returned, so
 * the next step's factory knows whether a tip is still mounted.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Simulation.Factories
{
  /// <summary>
  /// Erstellt die Protokoll-Instruktionen für einen <see cref="StepTypes.Dilute"/>-<see cref="Step"/>.
  /// </summary>
  public class DiluteInstructionFactory : InstructionFactoryBase
  {
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="DiluteInstructionFactory"/>-Klasse.
    /// </summary>
    /// <param name="config">Die aktuelle <see cref="AssistConfig"/>.</param>
    /// <param name="step">Der aktuelle <see cref="Step"/>.</param>
    public DiluteInstructionFactory(AssistConfig config, Step step) : base(config, step)
    {
      if (this.Step.Type != StepTypes.Dilute)
        throw new ArgumentException("Ungültiger this.Step-Typ.", "step");
    }

    /// <inherits/>
    public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
    {
      var source = this.Step.GetSource(this.Deck);
      // The targets are made into a list because the loop walks them and LastOrDefault queries
      // them again several times; each entry pairs a position with its volume.
      var targets = this.Step.GetTargetsWithVolume(this.Deck)?.ToList();

      var instructions = new List<IInstruction>();

      // Without a source or any target, the list stays empty and hasTip is returned as it was
      // received.
      if (source != null && !targets.IsNullOrEmpty())
      {
        var waste = this.Step.GetWaste(this.Deck);

        var sourceChannels = this.Config.GetSourceChannels(this.Step);
        var targetChannels = this.Config.GetTargetChannels(this.Step);
        var wasteChannels = this.Config.GetWasteChannels(this.Step);

        var aspirationHeights = this.Step.GetAspirationLeveling();
        var dispenseHeights = this.Step.GetDispenseLeveling();
        var wasteHeights = this.Step.GetWasteLeveling();

        var sourceMixConfig = this.Step.GetSourceMixConfiguration();
        var sourceMixHeights = this.Step.GetSourceMixLeveling();

        var targetMixConfig = this.Step.GetTargetMixConfiguration();
        var targetMixHeights = this.Step.GetTargetMixLeveling();

        var lastAspirationBackTo = this.Step.GetLastAspirationBackToType();

        var tipChange = this.Step.GetTipChange();
        var tipTouch = this.Step.GetTipTouch();

        // Holds the previous target; null marks the first pass, which is the only one that draws
        // from the source.
        Tuple<PipettePosition, int> lastTarget = null;

        foreach (var target in targets)
        {
          // A tip is loaded when the step starts without one, or after a ModeA eject at the end of
          // the previous pass.
          if (!hasTip)
          {
            instructions.Add(new LoadTipInstruction(null));
            hasTip = true;
          }

          if (lastTarget == null)
          {
            instructions.Add(new MoveToInstruction(source, sourceChannels));

            if (sourceMixConfig != null)
            {
              var liquidMixHeights = sourceMixHeights.FirstOrDefault(l => l.Well.Item1 == source.Column && l.Well.Item2 == source.Row);
              instructions.Add(new MixInstruction(source, sourceChannels, liquidMixHeights, sourceMixConfig, false));
            }

            // The aspiration span runs from the start height of the first leveling entry to the
            // end height of the last entry; with no entries, both heights fall back to 0. The
            // volume drawn is that of the first target.
            var startHeight = aspirationHeights.FirstOrDefault()?.StartHeight ?? 0;
            var endHeight = aspirationHeights.LastOrDefault()?.EndHeight ?? 0;

            var transitionLeveling = new LevelingConfiguration(null, startHeight, endHeight);

            instructions.Add(new AspirateInstruction(source, sourceChannels, target.Item2, transitionLeveling, true));
          }
          //only execute if configured
          else if (lastTarget != null && tipChange.TipChange == TipChangeType.TipChange_ModeA)
          {
            instructions.Add(new MoveToInstruction(lastTarget.Item1, targetChannels));

            var startHeight = dispenseHeights.FirstOrDefault()?.StartHeight ?? 0;
            var endHeight = dispenseHeights.LastOrDefault()?.EndHeight ?? 0;

            var transitionLeveling = new LevelingConfiguration(null, startHeight, endHeight);

            instructions.Add(new AspirateInstruction(lastTarget.Item1, targetChannels, lastTarget.Item2, transitionLeveling.Reverse(), true));
          }


          instructions.Add(new MoveToInstruction(target.Item1, targetChannels));

          {
            var liquidDispenseHeights = dispenseHeights.FirstOrDefault(l => l.Well.Item1 == target.Item1.Column && l.Well.Item2 == target.Item1.Row);
            instructions.Add(new DispenseInstruction(target.Item1, targetChannels, target.Item2, liquidDispenseHeights, targetMixConfig == null));
          }

          if (targetMixConfig != null)
          {
            var liquidMixHeights = targetMixHeights.FirstOrDefault(l => l.Well.Item1 == target.Item1.Column && l.Well.Item2 == target.Item1.Row);
            instructions.Add(new MixInstruction(target.Item1, targetChannels, liquidMixHeights, targetMixConfig, false));
          }

          // Tuple equality compares the items, so an earlier entry equal to the last one is also
          // treated as the last.
          if (!target.Equals(targets.LastOrDefault()))
          {
            // Outside ModeA, the same tip draws the target's own volume back out of it to carry to
            // the next target. For example, targets A, B and C at 100 each give: aspirate 100 from
            // the source, dispense into A, aspirate 100 from A, dispense into B, aspirate 100 from
            // B, dispense into C.
            if (tipChange.TipChange != TipChangeType.TipChange_ModeA)
            {
              var liquidDispenseHeights = dispenseHeights.FirstOrDefault(l => l.Well.Item1 == target.Item1.Column && l.Well.Item2 == target.Item1.Row);
              instructions.Add(new AspirateInstruction(target.Item1, targetChannels, target.Item2, liquidDispenseHeights?.Reverse(), true));
            }

            //only change tips when tip change is configured at ModeA
            if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
            {
              // In ModeA, every pass except the last ends with an optional tip touch and an eject,
              // and the next pass then loads a new tip.
              if (tipTouch != null && tipTouch.Type != TipTouchType.None)
              {
                instructions.Add(new TipTouchInstruction(target.Item1, targetChannels, tipTouch));
              }

              instructions.Add(new EjectTipInstruction(null));
              hasTip = false;
            }
          }

          lastTarget = target;
        }

        // After the loop the pipette is still at the last target; back-to values other than these
        // two add nothing.
        switch (lastAspirationBackTo)
        {
          case LastAspirationBackToType.Tip:
            // Draws the volume of the last target back into the tip without moving first, using
            // the last dispense leveling in reverse.
            instructions.Add(new AspirateInstruction(targets.LastOrDefault().Item1, targetChannels, targets.LastOrDefault().Item2, dispenseHeights.LastOrDefault()?.Reverse(), true));

            //only change tips when tip change is configured at ModeA
            if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
            {
              instructions.Add(new EjectTipInstruction(null));
              hasTip = false;
            }
            break;
          case LastAspirationBackToType.Waste:

            // In ModeA the tip is replaced and moved back to the last target before that volume is
            // drawn.
            if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
            {
              if (tipTouch != null && tipTouch.Type != TipTouchType.None)
              {
                instructions.Add(new TipTouchInstruction(targets.LastOrDefault().Item1, targetChannels, tipTouch));
              }

              instructions.Add(new EjectTipInstruction(null));
              hasTip = false;

              instructions.Add(new LoadTipInstruction(null));
              hasTip = true;

              instructions.Add(new MoveToInstruction(targets.LastOrDefault().Item1, targetChannels));
            }

            {
              instructions.Add(new AspirateInstruction(targets.LastOrDefault().Item1, targetChannels, targets.LastOrDefault().Item2, dispenseHeights.LastOrDefault()?.Reverse(), true));
            }

            // Use the specific waste position if we haven't already changed the tip.
            if (waste != null && hasTip)
            {
              instructions.Add(new MoveToInstruction(waste, wasteChannels));

              var wasteHeight = wasteHeights.FirstOrDefault(l => l.Well.Item1 == waste.Column && l.Well.Item2 == waste.Row);
              // The waste receives the same volume that was just drawn from the last target, at
              // the matching heights of the waste well.
              instructions.Add(new DispenseInstruction(waste, wasteChannels, targets.LastOrDefault()?.Item2 ?? 0, wasteHeight, true));

              //only change tips when tip change is configured at ModeA
              if (tipChange.TipChange == TipChangeType.TipChange_ModeA)
              {
                instructions.Add(new EjectTipInstruction(null));
                hasTip = false;
              }
            }
            break;
        }

        //eventually leftover pipette tip should be ejected here
        if (tipChange.TipChange == TipChangeType.TipChange_AfterStep)
        {
          instructions.Add(new EjectTipInstruction(null));
          hasTip = false;
        }
      }

      return Tuple.Create<IEnumerable<IInstruction>, bool>(instructions, hasTip);
    }

    /// <summary>
    /// Die aktuell ausgewählte <see cref="Pipette"/>.
    /// </summary>
    protected Pipette Pipette
    {
      get { return this.Config.Pipette; }
    }

    /// <summary>
    /// Die aktuell ausgewählte <see cref="Tip"/>.
    /// </summary>
    protected Tip Tip
    {
      get { return this.Config.Tip; }
    }
  }
}
