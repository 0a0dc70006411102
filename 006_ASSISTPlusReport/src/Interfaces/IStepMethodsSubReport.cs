namespace ASSIST_Plus.Report.Interfaces
{
    using Telerik.Reporting;

    /// <summary>
    /// Exposes the step methods sub-report's tables so other code can fill them. SummeryTable keeps
    /// its spelling, since implementers and callers bind to that name.
    /// </summary>
    public interface IStepMethodsSubReport
    {
        /// <summary>
        /// Gets the summary table.
        /// </summary>
        /// <value>
        /// The summary table.
        /// </value>
        Table SummeryTable { get; }

        /// <summary>
        /// Gets the settings table.
        /// </summary>
        /// <value>
        /// The settings table.
        /// </value>
        Table SettingsTable { get; }
    }
}
