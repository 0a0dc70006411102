/*
 * Supplies the volume tab's rule set: the two last-to-tip checks plus source and target volume
 * checks.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Steps.VolumeValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Steps
{
    internal class StepVolumeTabRules : BaseRules<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        public StepVolumeTabRules(AssistConfig config)
        {
            this._config = config;
        }

        /// <summary>
        /// The two tip rules take no config; the two volume rules read its deck, pipette and
        /// filling state only when invoked, and pass if any of these is missing.
        /// </summary>
        public override IEnumerable<Rule<Library.Steps.Step>> GetRules()
        {
            yield return new LastAspirationToTipRule(StepAttributeGroupTypes.Pipetting);
            yield return new LastDispenseToTipRule(StepAttributeGroupTypes.Pipetting);
            yield return new SourceVolumeRule(this._config);
            yield return new TargetVolumeRule(this._config);
        }
    }
}
