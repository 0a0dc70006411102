using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.Steps.VolumeValidation
{
    /// <summary>
    /// For repeat dispense steps whose positive last dispense volume stays in the tip, the tip
    /// change option must be TipChange_ModeA or TipChange_ModeB.
    /// </summary>
    public class LastDispenseToTipRule : Rule<Library.Steps.Step>
    {
        private StepAttributeGroupTypes _group;

        public LastDispenseToTipRule(StepAttributeGroupTypes group)
        {
            this._group = group;
        }

        /// <summary>
        /// Reads the pipetting and tips groups directly. The group given to the
        /// constructor is not used.
        /// </summary>
        public override IRuleResult Invoke()
        {
            if (this.Model.Type ==  StepTypes.RepeatDispense)
            {
                var pipettingGroup = this.Model.GetValueGroup(StepAttributeGroupTypes.Pipetting);

                var isTip = pipettingGroup?.GetValue<string>(StepAttributeValueTypes.LastDispenseType) == "Tip";
                var lastDispenseVolume = pipettingGroup?.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume) ?? 0;

                if (isTip && lastDispenseVolume > 0)
                {
                    var tipSourceChange = this.Model.GetValueGroup(StepAttributeGroupTypes.Tips)?.GetValue<string>(StepAttributeValueTypes.TipChange);

                    // A missing option is not one of the two allowed modes, so it fails.
                    return new RuleResult(tipSourceChange == "TipChange_ModeB" || tipSourceChange == "TipChange_ModeA", "Validation_Step_Volume_LastDispenseToTip");
                }
            }
            return new RuleResult(true, "");
        }      
    }
}
