// Stand-in for the Telerik.Reporting package: report and data sources.
namespace Telerik.Reporting
{
    /// <summary>
    /// Where the processor gets a report from.
    /// </summary>
    public abstract class ReportSource
    {
    }

    /// <summary>
    /// A report source holding a report instance.
    /// </summary>
    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }

    /// <summary>
    /// A data source over objects: an enumerable gives one data object per element, a
    /// <see cref="System.Type"/> (design time) none, any other object one.
    /// </summary>
    public class ObjectDataSource
    {
        public string Name { get; set; }

        public object DataSource { get; set; }
    }
}
