/*
 * Tests how the steps of an AssistConfig become simulation instructions. An instruction factory
 * takes the configuration and one of its steps and checks both in its constructor. Its
 * CreateInstructions returns a tuple of the instructions and a flag. InstructionCollection bundles
 * a step's instructions behind a leading NoOperationInstruction. ApplicationSimulation builds such
 * collections from the configuration's steps and walks them with ExecuteNextInstruction until
 * IsCompleted. The tip change, mix and leveling configuration objects are checked on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Simulation;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Simulation.Factories;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility.Attribute;
using ASSIST_Plus.Utility.BuisnessObjects;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class SimulationTests
    {
        /// <summary>
        /// A factory rejects a step that is not in config.Steps, so the helper adds each step it
        /// creates.
        /// </summary>
        private static Step AddStep(AssistConfig config, StepTypes type)
        {
            var step = Step.CreateStep(type);
            config.Steps.Add(step);
            return step;
        }

        [Fact]
        public void DelayInstructionFactory_BuildsTheDelayFromTheStepValues()
        {
            var config = new AssistConfig();
            var step = AddStep(config, StepTypes.Delay);
            var delay = step.GetValueGroup(StepAttributeGroupTypes.Delay);
            delay.SetValue(StepAttributeValueTypes.DelayTime, 30);
            delay.SetValue(StepAttributeValueTypes.ContinueOnRun, true);

            // In both factory tests Item2 matches the argument given to CreateInstructions: true
            // here, false for the message.
            var result = new DelayInstructionFactory(config, step).CreateInstructions(true);

            var instruction = Assert.IsType<DelayInstruction>(Assert.Single(result.Item1));
            Assert.Equal(30, instruction.DelayTime);
            Assert.True(instruction.ContinueOnRun);
            Assert.Equal(InstructionType.Delay, instruction.InstructionType);
            // A delay also carries the message display duration constant as its DisplayDuration.
            Assert.Equal(MessageInstruction.MESSAGEDISPLAY_DURATION, instruction.DisplayDuration);
            Assert.True(result.Item2);
        }

        [Fact]
        public void MessageInstructionFactory_BuildsTheMessageFromTheThreeLines()
        {
            var config = new AssistConfig();
            var step = AddStep(config, StepTypes.Message);
            var message = step.GetValueGroup(StepAttributeGroupTypes.Message);
            message.SetValue(StepAttributeValueTypes.Message1, "Add buffer");
            message.SetValue(StepAttributeValueTypes.Message2, "to plate 2");
            message.SetValue(StepAttributeValueTypes.Message3, "then Run");

            var result = new MessageInstructionFactory(config, step).CreateInstructions(false);

            var instruction = Assert.IsType<MessageInstruction>(Assert.Single(result.Item1));
            // Message1, Message2 and Message3 become Caption, Message and Description, in that
            // order.
            Assert.Equal(new[] { "Add buffer", "to plate 2", "then Run" }, new[] { instruction.Caption, instruction.Message, instruction.Description });
            // RemainingDuration starts at the display duration in whole seconds; the cast drops
            // any fraction.
            Assert.Equal((int)MessageInstruction.MESSAGEDISPLAY_DURATION.TotalSeconds, instruction.RemainingDuration);
            Assert.False(result.Item2);
        }

        [Fact]
        public void GetTargetMixConfiguration_TakesThePauseOfTheMixGroup()
        {
            var step = Step.CreateStep(StepTypes.Mix);
            var mix = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
            mix.SetValue(StepAttributeValueTypes.MixActive, true);
            mix.SetValue(StepAttributeValueTypes.MixPause, 3);

            // The pause is read from MixPause in the TargetMix group of the step.
            Assert.Equal(3, step.GetTargetMixConfiguration().Pause);
        }

        [Fact]
        public void Factory_RejectsAStepOfAnotherTypeOrNotInTheConfiguration()
        {
            var config = new AssistConfig();
            var message = AddStep(config, StepTypes.Message);

            // The first call fails because a message step is the wrong type. The second fails
            // because the delay step was never added to the configuration.
            Assert.Throws<ArgumentException>(() => new DelayInstructionFactory(config, message));
            Assert.Throws<ArgumentException>(() => new DelayInstructionFactory(config, Step.CreateStep(StepTypes.Delay)));
        }

        [Fact]
        public void InstructionCollection_PutsOneNoOperationInFrontAndKeepsTheOrder()
        {
            var step = Step.CreateStep(StepTypes.Delay);
            var load = new LoadTipInstruction();
            var eject = new EjectTipInstruction();

            var collection = new InstructionCollection(step, new IInstruction[] { load, eject });
            // The first collection already begins with a NoOperationInstruction. Passing it in
            // again adds no second one, so both sequences are equal.
            var startsWithNoOperation = new InstructionCollection(step, collection.ToList());

            Assert.IsType<NoOperationInstruction>(collection.First());
            Assert.Equal(new IInstruction[] { load, eject }, collection.Skip(1));
            Assert.Equal(collection, startsWithNoOperation);
            Assert.Same(step, collection.Step);
        }

        [Fact]
        public void TipChangeConfiguration_ParsesEveryStoredTipChange()
        {
            var stored = StepAttributeValueTypes.TipChange.GetAttribute<DropDownValueAttribute>(AttributeImplementationKind.All).Values;

            foreach (var value in stored)
                Assert.Equal(value, new TipChangeConfiguration(value, false).TipChange.ToString());
            Assert.Equal(TipChangeType.TipChange_Never, new TipChangeConfiguration("TipChange_Sometimes", true).TipChange);
        }

        [Fact]
        public void LevelingConfiguration_Reverse_SwapsTheHeightsButKeepsAnImmersionDepth()
        {
            var well = new Pair<int, int>(2, 3);

            // The three-argument form takes a start and end height, and reversing swaps 500 and
            // 100. The two-argument form takes an immersion depth and turns on auto-leveling, and
            // reversing keeps both.
            var reversed = new LevelingConfiguration(well, 500, 100).Reverse();
            var autoLeveling = new LevelingConfiguration(well, 250).Reverse();

            Assert.Equal(new int?[] { 100, 500 }, new[] { reversed.StartHeight, reversed.EndHeight });
            Assert.Same(well, reversed.Well);
            Assert.True(autoLeveling.IsAutoLevelingEnabled);
            Assert.Equal(250, autoLeveling.ImmersionDepth);
        }

        [Fact]
        public void ApplicationSimulation_StepsThroughTheInstructionsOfEveryStep()
        {
            var config = new AssistConfig();
            var delay = AddStep(config, StepTypes.Delay);
            var message = AddStep(config, StepTypes.Message);
            // This step gets no instruction collection: only delay, message and marker appear in
            // Instructions.
            AddStep(config, StepTypes.Unknown);
            var marker = AddStep(config, StepTypes.Marker);

            var simulation = new ApplicationSimulation(config);
            var changes = new List<string>();
            simulation.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            Assert.Equal(new[] { delay, message, marker }, simulation.Instructions.Select(c => c.Step));
            Assert.Same(delay, simulation.CurrentStep);
            // The simulation starts on the leading NoOperationInstruction of the first step.
            Assert.IsType<NoOperationInstruction>(simulation.CurrentInstruction);

            var executed = new List<IInstruction>();
            // Each instruction is recorded after the call that moves to it, so the starting
            // NoOperation is not in the list. The delay step contributes its DelayInstruction. The
            // message step contributes its NoOperation and MessageInstruction. The marker
            // contributes only its NoOperation.
            while (!simulation.IsCompleted)
            {
                simulation.ExecuteNextInstruction();
                executed.Add(simulation.CurrentInstruction);
            }

            Assert.Equal(new[] { typeof(DelayInstruction), typeof(NoOperationInstruction), typeof(MessageInstruction), typeof(NoOperationInstruction) }, executed.Select(i => i.GetType()));
            Assert.Same(marker, simulation.CurrentStep);
            // CurrentStep changes twice, from delay to message and then from message to marker.
            Assert.Equal(2, changes.Count(c => c == nameof(ApplicationSimulation.CurrentStep)));

            // A call after completion leaves CurrentInstruction where it was.
            simulation.ExecuteNextInstruction();
            Assert.Same(executed.Last(), simulation.CurrentInstruction);

            // Starting again at the message step clears IsCompleted and moves to the first
            // instruction of that step's collection. TipVolume is 0 afterwards.
            simulation.SetStepAsStart(message);
            Assert.False(simulation.IsCompleted);
            Assert.Same(simulation.Instructions[1].First(), simulation.CurrentInstruction);
            Assert.Equal(0, simulation.TipVolume);
        }
    }
}
