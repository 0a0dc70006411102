/*
 * Carries the outcome of one validation rule as a boolean in Result, plus a message key that is
 * given to the constructor and read-only afterwards.
 */
using DotNetRuleEngine.Core.Interface;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules.Result
{
    public class RuleResult : IRuleResult
    {
        /// <summary>
        /// The message defaults to empty, so passing rules can leave it out.
        /// </summary>
        public RuleResult(bool result, string errorMessage = "")
        {
            Result = result;
            ErrorMessage = errorMessage;
        }
        public Dictionary<string, object> Data { get; set; }
        public IError Error { get; set; }
        public string ErrorMessage { get; }
        public string ErrorDetails { get; }
        public string Name { get; set; }
        /// <summary>
        /// Holds the boxed boolean from the constructor, not a typed bool.
        /// </summary>
        public object Result { get; set; }
    }
}
