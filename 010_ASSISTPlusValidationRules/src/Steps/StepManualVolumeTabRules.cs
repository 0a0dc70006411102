/*
 * Supplies the manual volume tab's rule set, a single spacing check built with the shared
 * configuration.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules.Steps.ManualVolumeValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Steps
{
    internal class StepManualVolumeTabRules : BaseRules<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        public StepManualVolumeTabRules(AssistConfig config)
        {
            this._config = config;
        }

        /// <summary>
        /// The iterator is lazy, so a new rule reading the stored config is created on each
        /// enumeration.
        /// </summary>
        public override IEnumerable<Rule<Step>> GetRules()
        {
            // Spacing is checked against the manual volume group, not the source, target or waste
            // groups.
            yield return new ManualSpacingValidation(this._config, StepAttributeGroupTypes.ManualVolume);
        }
    }
}
