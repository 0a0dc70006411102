/*
 * Runs validation rule sets against labware and protocol steps and reports which rules failed.
 * Each public Check builds the rule collection for its model (plate, deck, reservoir, tubeholder,
 * or one attribute tab of a step) and passes it to the private generic Check, which runs the rules
 * through the DotNetRuleEngine engine. Every call returns a tuple of the failed rule results and a
 * flag that is true only when nothing failed. The labware overloads run that work on the thread
 * pool and are awaitable, while the step overload runs synchronously.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Validation.Rules;
using ASSIST_Plus.Validation.Rules.Result;
using ASSIST_Plus.Validation.Rules.Steps;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ASSIST_Plus.Validation
{
    public static class Engine
    {
        /// <summary>
        /// Wraps the synchronous generic check in Task.Run so callers can await it; the three
        /// overloads below follow the same pattern with their own rule sets.
        /// </summary>
        public static async Task<Tuple<IEnumerable<RuleResult>, bool>> Check(Plate plate) => await Task<Tuple<IEnumerable<RuleResult>, bool>>.Run(() =>
        {
            return Check<Plate>(plate, new PlateRules().GetRules());
        });

        public static async Task<Tuple<IEnumerable<RuleResult>, bool>> Check(Deck deck) => await Task<Tuple<IEnumerable<RuleResult>, bool>>.Run(() =>
        {
            return Check<Deck>(deck, new DeckRules().GetRules());
        });

        public static async Task<Tuple<IEnumerable<RuleResult>, bool>> Check(Reservoir reservoir) => await Task<Tuple<IEnumerable<RuleResult>, bool>>.Run(() =>
        {
            return Check<Reservoir>(reservoir, new ReservoirRules().GetRules());
        });

        public static async Task<Tuple<IEnumerable<RuleResult>, bool>> Check(Tubeholder tubeholder) => await Task<Tuple<IEnumerable<RuleResult>, bool>>.Run(() =>
        {
            return Check<Tubeholder>(tubeholder, new TubeholderRules().GetRules());
        });

        /// <summary>
        /// Picks the rule set for one tab of a step; any tab value not listed in the switch keeps
        /// the empty list assigned first.
        /// </summary>
        public static Tuple<IEnumerable<RuleResult>, bool> Check(Library.Steps.Step step, AssistConfig config, StepAttributeGroupTypes tab)
        {
            IEnumerable<Rule<Library.Steps.Step>> rules = new List<Rule<Library.Steps.Step>>();
            switch (tab)
            {
                // Source, target and waste (the selection tabs a step shows) share one rule set.
                case StepAttributeGroupTypes.Source:
                case StepAttributeGroupTypes.Target:
                case StepAttributeGroupTypes.Waste:
                    rules = new StepSourceTabRules(config).GetRules();
                    break;
                case StepAttributeGroupTypes.Volume:
                    rules = new StepVolumeTabRules(config).GetRules();
                    break;
                case StepAttributeGroupTypes.Tips:
                    rules = new StepTipTabRules().GetRules();
                    break;
                case StepAttributeGroupTypes.SourceMix:
                    // The mix rules receive the parent tab together with the mix tab, Source here
                    // and Target in the TargetMix case below.
                    rules = new StepMixTabRules(config, StepAttributeGroupTypes.Source, StepAttributeGroupTypes.SourceMix).GetRules();
                    break;
                case StepAttributeGroupTypes.TargetMix:
                    rules = new StepMixTabRules(config, StepAttributeGroupTypes.Target, StepAttributeGroupTypes.TargetMix).GetRules();
                    break;
                case StepAttributeGroupTypes.ManualVolume:
                    rules = new StepManualVolumeTabRules(config).GetRules();
                    break;
            }

            // With no rules the engine is skipped and the step counts as valid, with an empty
            // result list.
            if (rules.Any())
                return Check(step, rules);
            return Tuple.Create<IEnumerable<RuleResult>, bool>(new List<RuleResult>(), true);
        }

        private static Tuple<IEnumerable<RuleResult>, bool> Check<T>(T target, IEnumerable<Rule<T>> rules) where T : class, new()
        {
            var engine = RuleEngine<T>.GetInstance(target);
            // Keeps only results whose Result is false, so the list holds failures; if the engine
            // or any call in the chain yields null, the list is null.
            List<RuleResult> result = engine?.ApplyRules(rules.ToArray())?.Execute()?.Cast<RuleResult>()?.Where(r => !(bool)r.Result)?.ToList();
            // A null list makes the negation null, which ?? turns into false; an empty list gives
            // true; one or more failures give false.
            bool isValid = !(result?.Any()) ?? false;
            return Tuple.Create(result as IEnumerable<RuleResult>, isValid);
        }
    }
}
