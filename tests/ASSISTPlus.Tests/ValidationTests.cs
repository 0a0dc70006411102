/*
 * Tests step validation. Engine.Check validates one tab of a step and returns the error messages
 * and a pass flag. Single rules run directly, with the step set as their Model. Helpers build a
 * repeat dispense step with a chosen last dispense type and tip change, and they place a selection
 * of wells in a deck section.
 */
using System.Linq;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Validation;
using ASSIST_Plus.Validation.Rules.Result;
using ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class ValidationTests
    {
        private static Step RepeatDispense(string lastDispenseType, string tipChange)
        {
            var step = Step.CreateStep(StepTypes.RepeatDispense);
            var pipetting = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
            pipetting.SetValue(StepAttributeValueTypes.LastDispenseType, lastDispenseType);
            // A last dispense volume of 500 goes with the chosen last dispense type.
            pipetting.SetValue(StepAttributeValueTypes.LastDispenseVolume, 500);
            step.GetValueGroup(StepAttributeGroupTypes.Tips).SetValue(StepAttributeValueTypes.TipChange, tipChange);
            return step;
        }

        private static void Select(Step step, StepAttributeGroupTypes group, int deckSection, int wellCount)
        {
            // The wells are (0,0), (1,0) and so on, wellCount of them in one row.
            var wells = Enumerable.Range(0, wellCount).Select(i => new Pair<int, int>(i, 0)).ToList();
            step.GetValueGroup(group).SetValue(StepAttributeValueTypes.Selection, new SelectionElement(deckSection, wells, 1, false));
        }

        [Fact]
        public void EngineCheck_TipsTab_RestInTheTipWithTipChangePerCycle_IsValid()
        {
            // Keeping the last dispense in the tip is accepted when the tip changes with
            // "TipChange_ModeB". The tab passes with no messages.
            var result = Engine.Check(RepeatDispense("Tip", "TipChange_ModeB"), null, StepAttributeGroupTypes.Tips);

            Assert.True(result.Item2);
            Assert.Empty(result.Item1);
        }

        [Theory]
        [InlineData(StepTypes.Dilute, "TipChange_Never", "Validation_Step_Volume_LastAspirationToTip")]
        [InlineData(StepTypes.RepeatDispense, "TipChange_AfterStep", "Validation_Step_Volume_LastDispenseToTip")]
        public void EngineCheck_TipsTab_RestInTheTipWithoutTipChange_Fails(StepTypes type, string tipChange, string key)
        {
            // Dilute starts from its defaults, and both cases then get the tip change given by the
            // case.
            var step = type == StepTypes.RepeatDispense ? RepeatDispense("Tip", tipChange) : Step.CreateStep(type);
            // Dilute keeps the last aspiration in the tip by default.
            step.GetValueGroup(StepAttributeGroupTypes.Tips).SetValue(StepAttributeValueTypes.TipChange, tipChange);

            var result = Engine.Check(step, null, StepAttributeGroupTypes.Tips);

            Assert.False(result.Item2);
            // Exactly one message is expected, and it is the resource key named by the case.
            Assert.Equal(new[] { key }, result.Item1.Select(r => r.ErrorMessage));
        }

        [Theory]
        [InlineData(StepTypes.Transfer, 2, 1, false)]
        [InlineData(StepTypes.Transfer, 2, 2, true)]
        [InlineData(StepTypes.Transfer, 2, 0, true)]
        [InlineData(StepTypes.RepeatDispense, 1, 4, true)]
        public void TransferEqualSampleCountRule_NeedsEqualCountsOnceBothSidesAreSelected(StepTypes type, int sources, int targets, bool valid)
        {
            var step = Step.CreateStep(type);
            Select(step, StepAttributeGroupTypes.Source, 0, sources);
            // With 0 targets no target selection is made, and the rule passes while only the
            // source side is selected. For RepeatDispense, 1 source and 4 targets also pass.
            if (targets > 0)
                Select(step, StepAttributeGroupTypes.Target, 1, targets);

            var result = (RuleResult)new TransferEqualSampleCountRule { Model = step }.Invoke();

            Assert.Equal(valid, result.Result);
        }

        [Theory]
        [InlineData(StepTypes.Transfer, 0, 1, true)]
        [InlineData(StepTypes.Transfer, -1, 1, false)]
        [InlineData(StepTypes.Transfer, 0, 0, false)]
        [InlineData(StepTypes.Mix, -1, 0, true)]
        public void DeckSectionRule_NeedsASectionAndWellsInAGroupTheStepHas(StepTypes type, int deckSection, int wells, bool valid)
        {
            var step = Step.CreateStep(type);
            // No Source selection is made for Mix, yet the rule still passes. For Transfer, a deck
            // section of -1 or zero wells fails.
            if (type != StepTypes.Mix)
                Select(step, StepAttributeGroupTypes.Source, deckSection, wells);

            var result = (RuleResult)new DeckSectionRule(StepAttributeGroupTypes.Source) { Model = step }.Invoke();

            Assert.Equal(valid, result.Result);
        }
    }
}
