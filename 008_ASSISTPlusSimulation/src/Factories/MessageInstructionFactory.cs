/*
 * Turns a Message step into at most one message instruction. The instruction is built from the
 * three text values of the step's Message attribute group and shown for the shared display
 * duration. With no such group the list comes back empty, and the tip flag is returned unchanged
 * in both cases.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Simulation.Instructions;
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Simulation.Factories
{
  public class MessageInstructionFactory : InstructionFactoryBase
  {
    public MessageInstructionFactory(AssistConfig config, Step step) : base(config, step)
    {
      if (Step.Type != StepTypes.Message)
        throw new ArgumentException("Ungültiger Step-Typ.", "step");
    }

    public override Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip)
    {
      var instructions = new List<IInstruction>();

      var options = this.Step.GetValueGroup(StepAttributeGroupTypes.Message);

      if (options != null)
      {
        // The three message lines are read as they are; none is checked here. A step has no
        // help URL.
        var caption = options.GetValue<String>(StepAttributeValueTypes.Message1);
        var message = options.GetValue<String>(StepAttributeValueTypes.Message2);
        var description = options.GetValue<String>(StepAttributeValueTypes.Message3);
        string url = null;

        instructions.Add(new MessageInstruction(caption, message, description, url, MessageInstruction.MESSAGEDISPLAY_DURATION));
      }

      // hasTip is returned as it was received because no tip handling happens here, so the next
      // step's factory sees the same tip state.
      return Tuple.Create<IEnumerable<IInstruction>, bool>(instructions, hasTip);
    }
  }
}
