/*
 * Declares four read-only Telerik Reporting tables (pipetting, deck, method, additional) that
 * implementing reports expose.
 */
using Telerik.Reporting;

namespace ASSIST_Plus.Report.Interfaces
{
    public interface IMainReport
    {
        Table PipettingTable { get; }
        Table DeckTable { get; }
        Table MethodTable { get; }
        Table AdditionalTable { get; }
    }
}
