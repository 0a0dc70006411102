/*
 * Supplies the source tab's rule set, covering the Source, Target and Waste groups of a step.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Validation.Rules.Steps.SourceTargetWasteValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Steps
{
    internal class StepSourceTabRules : BaseRules<Library.Steps.Step>
    {
        private AssistConfig _config = null;

        public StepSourceTabRules(AssistConfig config)
        {
            this._config = config;
        }

        /// <summary>
        /// Yields ten rules in a fixed order: a deck section check for each of the three groups,
        /// one equal sample count check, then blocked wells and spacing checks for each group. The
        /// last six share the stored config, and the iterator builds fresh instances on every
        /// enumeration.
        /// </summary>
        public override IEnumerable<Rule<Library.Steps.Step>> GetRules()
        {
            yield return new DeckSectionRule(StepAttributeGroupTypes.Source);
            yield return new DeckSectionRule(StepAttributeGroupTypes.Target);
            yield return new DeckSectionRule(StepAttributeGroupTypes.Waste);
            yield return new TransferEqualSampleCountRule();
            yield return new BlockedWellsRule(this._config, StepAttributeGroupTypes.Source);
            yield return new BlockedWellsRule(this._config, StepAttributeGroupTypes.Target);
            yield return new BlockedWellsRule(this._config, StepAttributeGroupTypes.Waste);
            yield return new SpacingRule(this._config, StepAttributeGroupTypes.Source);
            yield return new SpacingRule(this._config, StepAttributeGroupTypes.Target);
            yield return new SpacingRule(this._config, StepAttributeGroupTypes.Waste);
        }
    }
}
