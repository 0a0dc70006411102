/*
 * Turns a Delay step into at most one delay instruction, built from the settings in the step's
 * Delay attribute group. The tip flag passed in is returned unchanged because this step never
 * loads or ejects a tip.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Instructions;
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Simulation.Factories
{
  public class DelayInstructionFactory : InstructionFactoryBase
  {
    public DelayInstructionFactory(AssistConfig config, Step step) : base(config, step)
    {
      // The base constructor has already checked that the step belongs to the configuration, and
      // this check adds the step type.
      if (Step.Type != StepTypes.Delay)
        throw new ArgumentException("Ungültiger Step-Typ.", "step");
    }

    public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
    {
      var instructions = new List<IInstruction>();

      var delayOptions = this.Step.GetValueGroup(StepAttributeGroupTypes.Delay);

      if (delayOptions != null)
      {
        // Duration and continue-on-run flag come from the Delay group; without that group no
        // instruction is produced.
        var durationSeconds = delayOptions.GetValue<System.Int32>(StepAttributeValueTypes.DelayTime);
        var continueOnRun = delayOptions.GetValue<Boolean>(StepAttributeValueTypes.ContinueOnRun);

        // The delay is given the same display duration constant that message instructions use.
        instructions.Add(new DelayInstruction(durationSeconds, continueOnRun, MessageInstruction.MESSAGEDISPLAY_DURATION));
      }

      return Tuple.Create<IEnumerable<IInstruction>, bool>(instructions, hasTip);
    }
  }
}
