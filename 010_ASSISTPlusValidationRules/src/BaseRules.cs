/*
 * Base for the per-labware rule sets, each subclass supplying the rules the engine runs.
 */
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules
{
    internal abstract class BaseRules<T> where T : class, new()
    {

        public abstract IEnumerable<Rule<T>> GetRules();
    }
}
