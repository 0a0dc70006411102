// Stand-in for the DotNetRuleEngine package: the result of one rule.
namespace DotNetRuleEngine.Core.Interface
{
    using System.Collections.Generic;

    /// <summary>
    /// The result a rule returns.
    /// </summary>
    public interface IRuleResult
    {
        string Name { get; set; }

        object Result { get; set; }

        Dictionary<string, object> Data { get; set; }

        IError Error { get; set; }
    }
}
