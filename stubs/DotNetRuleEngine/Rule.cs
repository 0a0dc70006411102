// Stand-in for the DotNetRuleEngine package: the rule base class.
namespace DotNetRuleEngine.Core
{
    using DotNetRuleEngine.Core.Interface;

    /// <summary>
    /// A rule checking one model; the engine sets <see cref="Model"/> before it calls <see cref="Invoke"/>.
    /// </summary>
    /// <typeparam name="T">The type of the checked model.</typeparam>
    public abstract class Rule<T> where T : class, new()
    {
        /// <summary>
        /// Gets or sets the model the rule checks.
        /// </summary>
        public T Model { get; set; }

        /// <summary>
        /// Checks the model.
        /// </summary>
        /// <returns>The result of the rule, or null for no result.</returns>
        public abstract IRuleResult Invoke();
    }
}
