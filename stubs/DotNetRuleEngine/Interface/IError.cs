// Stand-in for the DotNetRuleEngine package: the error of a rule result.
namespace DotNetRuleEngine.Core.Interface
{
    /// <summary>
    /// The error a rule result carries.
    /// </summary>
    public interface IError
    {
    }
}
