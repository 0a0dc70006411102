// Stand-in for the DotNetRuleEngine package: adding rules to an engine.
namespace DotNetRuleEngine.Core.Extensions
{
    /// <summary>
    /// Extension methods of <see cref="RuleEngine{T}"/>.
    /// </summary>
    public static class RuleEngineExtensions
    {
        /// <summary>
        /// Adds the rules to the engine, behind the ones already added.
        /// </summary>
        /// <returns>The same engine.</returns>
        public static RuleEngine<T> ApplyRules<T>(this RuleEngine<T> ruleEngine, params Rule<T>[] rules) where T : class, new()
        {
            ruleEngine.AddRules(rules);
            return ruleEngine;
        }
    }
}
