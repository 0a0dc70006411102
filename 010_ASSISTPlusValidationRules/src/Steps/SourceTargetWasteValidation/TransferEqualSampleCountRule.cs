/*
 * Checks that a transfer step draws from as many source wells as it delivers to target wells.
 * Other step types, and transfers where either side has no wells, pass.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using System;
using System.Dynamic;

namespace ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation
{
    public class TransferEqualSampleCountRule : Rule<Step>
    {
        public override DotNetRuleEngine.Core.Interface.IRuleResult Invoke()
        {
            var result = true;
            // Only transfer steps are checked; every other step type returns a passing result.
            if (Model.Type == StepTypes.Transfer)
            {
                var sourceGroup = Model?.GetValueGroup(StepAttributeGroupTypes.Source);
                var targetGroup = Model?.GetValueGroup(StepAttributeGroupTypes.Target);
                // Missing groups or selections become new SelectionElements, so a missing side is
                // treated like any other selection.
                var srcSelectionElement = sourceGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                var targetSelectionElement = targetGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                var src = srcSelectionElement.Wells;
                var target = targetSelectionElement.Wells;

                // The counts are compared only when both sides have wells. Example: 4 and 4 pass,
                // 4 and 3 fail, and 0 and 3 pass.
                if (src.Count > 0 && target.Count > 0)
                {
                    result = src.Count == target.Count;
                }
            }
            // The message key is attached even when the result passes.
            return new RuleResult(result, $"Validation_Step_TransferEqualSampleCount");
        }
    }
}
