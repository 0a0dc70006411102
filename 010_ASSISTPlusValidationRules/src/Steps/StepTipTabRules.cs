using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Steps.VolumeValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Steps
{
    /// <summary>
    /// Tip tab rules. Both are given the pipetting group type, though each rule only acts on
    /// its own step type.
    /// </summary>
    internal class StepTipTabRules : BaseRules<Library.Steps.Step>
    {
        public override IEnumerable<Rule<Step>> GetRules()
        {
            yield return new LastAspirationToTipRule(StepAttributeGroupTypes.Pipetting);
            yield return new LastDispenseToTipRule(StepAttributeGroupTypes.Pipetting);
        }
    }
}
