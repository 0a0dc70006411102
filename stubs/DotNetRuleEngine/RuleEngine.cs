// Stand-in for the DotNetRuleEngine package: the engine running the rules on one model.
namespace DotNetRuleEngine.Core
{
    using System.Collections.Generic;
    using DotNetRuleEngine.Core.Interface;

    /// <summary>
    /// Runs its rules, in the order they were added, on one model.
    /// </summary>
    /// <typeparam name="T">The type of the checked model.</typeparam>
    public sealed class RuleEngine<T> where T : class, new()
    {
        private readonly T _model;
        private readonly List<Rule<T>> _rules = new List<Rule<T>>();

        private RuleEngine(T model)
        {
            _model = model;
        }

        /// <summary>
        /// Creates an engine for the given model (a new engine each call).
        /// </summary>
        public static RuleEngine<T> GetInstance(T instance)
        {
            return new RuleEngine<T>(instance);
        }

        /// <summary>
        /// Adds rules behind the ones already added.
        /// </summary>
        internal void AddRules(params Rule<T>[] rules)
        {
            _rules.AddRange(rules);
        }

        /// <summary>
        /// Runs every rule in order with the model set and returns the results in that order;
        /// null results are skipped, exceptions of a rule are passed on.
        /// </summary>
        public IRuleResult[] Execute()
        {
            var results = new List<IRuleResult>();
            foreach (var rule in _rules)
            {
                rule.Model = _model;
                var result = rule.Invoke();
                if (result != null)
                    results.Add(result);
            }
            return results.ToArray();
        }
    }
}
