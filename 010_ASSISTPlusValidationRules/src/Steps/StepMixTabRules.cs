/*
 * Supplies the mix tab's rule set: one mix volume rule bound to a selection group and a mix group.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Steps.MixingValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Steps
{
    internal class StepMixTabRules : BaseRules<Library.Steps.Step>
    {
        private AssistConfig _config = null;
        private StepAttributeGroupTypes _mixGroupType;
        private StepAttributeGroupTypes _selectionGroupType;

        /// <summary>
        /// Parameters come selection first, then mix; GetRules passes them to MixVolumeRule in that
        /// same order, so swapping them at a call site swaps what the rule receives.
        /// </summary>
        public StepMixTabRules(AssistConfig config, StepAttributeGroupTypes selectionGroup, StepAttributeGroupTypes mixGroup)
        {
            this._config = config;
            this._mixGroupType = mixGroup;
            this._selectionGroupType = selectionGroup;
        }

        public override IEnumerable<Rule<Library.Steps.Step>> GetRules()
        {
            yield return new MixVolumeRule(this._config, this._selectionGroupType, this._mixGroupType);
        }
    }
}
