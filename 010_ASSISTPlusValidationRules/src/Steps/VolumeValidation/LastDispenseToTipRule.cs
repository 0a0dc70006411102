using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;

namespace ASSIST_Plus.Validation.Rules.Steps.VolumeValidation
{
    /// <summary>
    /// For distribute steps where tip reuse is allowed but a positive sum limit is set, the
    /// tip-to-source change option must be TipChange_ModeA or TipChange_ModeB.
    /// </summary>
    public class LastDispenseToTipRule : Rule<Library.Steps.Step>
    {
        private StepAttributeGroupTypes _group;

        public LastDispenseToTipRule(StepAttributeGroupTypes group)
        {
            this._group = group;
        }

        /// <summary>
        /// Reads the volume parameter and option groups directly. The group given to the
        /// constructor is not used.
        /// </summary>
        public override IRuleResult Invoke()
        {
            if (this.Model.Type ==  StepTypes.Distribute)
            {
                var tr = this.Model.GetValueGroup(StepAttributeGroupTypes.VolumeParameter);

                var isTip = tr.GetValue<bool>(StepAttributeValueTypes.DisableTipReuse);
                var max = tr.GetValue<int>(StepAttributeValueTypes.MaxSumOfAllAspiratedVolume);

                if (!isTip && max > 0)
                {
                    var tipSourceChange = this.Model.GetValueGroup(StepAttributeGroupTypes.Options).GetValue<string>(StepAttributeValueTypes.TipToSourceChangeOption);

                    // A missing option is not one of the two allowed modes, so it fails.
                    return new RuleResult(tipSourceChange == "TipChange_ModeB" || tipSourceChange == "TipChange_ModeA", "Validation_Step_Volume_LastDispenseToTip");
                }
            }
            return new RuleResult(true, "");
        }      
    }
}
