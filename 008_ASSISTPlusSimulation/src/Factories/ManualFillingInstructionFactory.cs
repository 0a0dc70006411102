using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Simulation.Factories
{
  /// <summary>
  /// Erstellt die Protokoll-Instruktionen für einen <see cref="StepTypes.ManualFilling"/>-<see cref="Step"/>.
  /// </summary>
  public class ManualFillingInstructionFactory : InstructionFactoryBase
  {
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="ManualFillingInstructionFactory"/>-Klasse.
    /// </summary>
    /// <param name="config">Die aktuelle <see cref="AssistConfig"/>.</param>
    /// <param name="step">Der aktuelle <see cref="Step"/>.</param>
    public ManualFillingInstructionFactory(AssistConfig config, Step step) : base(config, step)
    {
      // Both manual filling step types are turned into the same manual filling instruction.
      if (this.Step.Type != StepTypes.ManualFilling && this.Step.Type != StepTypes.ManualFilling_First)
        throw new ArgumentException("Ungültiger Step-Typ.", "step");
    }

    /// <inherits/>
    public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
    {
      // Each entry pairs a position (Item1) with a value (Item2); both are split into parallel
      // lists below.
      var targets = this.Step.GetManualFillingSource(this.Deck);

      var instructions = new List<IInstruction>();

      // Without manual filling positions no instruction is produced; an empty list still gives one
      // with empty lists.
      if (targets != null)
      {
        // Only Item1 of each spacing channel entry is passed on.
        var spacingChannels = this.Config.GetSpacingChannels(this.Step);
        // Positions, channels and values are passed as separate lists in matching order.
        instructions.Add(new ManualFillingInstruction(
          targets.Select(i => i.Item1).ToList(),
          spacingChannels.Select(s => s.Item1).ToList(),
          targets.Select(j => j.Item2).ToList(),
          null
          ));
      }

      // Manual filling does not touch the mounted tip, so hasTip passes through unchanged.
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
