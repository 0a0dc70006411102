namespace ASSIST_Plus.Report.Interfaces
{
    using Telerik.Reporting;

    /// <summary>
    /// Exposes the step overview sub-report's single table so report-building code can fill it.
    /// </summary>
    public interface IStepOverviewSubReport
    {
        /// <summary>
        /// Gets the step table.
        /// </summary>
        /// <value>
        /// The step table.
        /// </value>
        Table StepTable { get; }
    }
}
