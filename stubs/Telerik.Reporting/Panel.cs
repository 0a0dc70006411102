// Stand-in for the Telerik.Reporting package: an item holding other items.
namespace Telerik.Reporting
{
    /// <summary>
    /// Holds items placed relative to its top left corner.
    /// </summary>
    public class Panel : ReportItem
    {
    }

    /// <summary>
    /// Shows another report in place; its detail is laid out with the data object of the place
    /// it stands in, handed to the report's NeedDataSource.
    /// </summary>
    public class SubReport : ReportItem
    {
        public ReportSource ReportSource { get; set; }
    }
}
