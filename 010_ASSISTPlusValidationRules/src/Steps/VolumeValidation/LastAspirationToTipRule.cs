/*
 * Reads the pipetting and tips groups by fixed type, for dilute steps only, and returns a pass for
 * every other step type.
 */
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.Steps.VolumeValidation
{
    /// <summary>
    /// For dilute steps whose last aspiration goes back to the "Tip", the tip change option must be
    /// anything other than TipChange_Never.
    /// </summary>
    public class LastAspirationToTipRule : Rule<Library.Steps.Step>
    {
        private StepAttributeGroupTypes _group;

        public LastAspirationToTipRule(StepAttributeGroupTypes group)
        {
            this._group = group;
        }

        public override IRuleResult Invoke()
        {
            if (this.Model.Type == StepTypes.Dilute)
            {
                // A missing Pipetting group or value yields null, which fails the Tip test, so the
                // step passes; the match is case-sensitive.
                var lastAspirationBackTo = this.Model.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo);

                if (!string.IsNullOrWhiteSpace(lastAspirationBackTo) && (lastAspirationBackTo == "Tip"))
                {
                    var tipSourceChange = this.Model.GetValueGroup(StepAttributeGroupTypes.Tips)?.GetValue<string>(StepAttributeValueTypes.TipChange);

                    // Only the exact string TipChange_Never fails; a missing Tips group or value
                    // gives null, which passes.
                    return new RuleResult(tipSourceChange != "TipChange_Never", "Validation_Step_Volume_LastAspirationToTip");
                }
            }

            return new RuleResult(true, "");
        }
    }
}
