// Stand-in for the Telerik.Reporting package: the sections of a report.
namespace Telerik.Reporting
{
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// A band of the report holding items.
    /// </summary>
    public abstract class ReportSectionBase : ReportItemBase
    {
        public Unit Height { get; set; }
    }

    /// <summary>
    /// Printed once for each data object of the report (once when it has none).
    /// </summary>
    public class DetailSection : ReportSectionBase
    {
    }

    /// <summary>
    /// Printed at the top of every page.
    /// </summary>
    public class PageHeaderSection : ReportSectionBase
    {
    }

    /// <summary>
    /// Printed at the bottom of every page.
    /// </summary>
    public class PageFooterSection : ReportSectionBase
    {
    }
}
