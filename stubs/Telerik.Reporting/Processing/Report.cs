// Stand-in for the Telerik.Reporting package: a report being processed.
namespace Telerik.Reporting.Processing
{
    /// <summary>
    /// The data object a processed item stands for.
    /// </summary>
    public interface IDataObject
    {
        /// <summary>
        /// Gets the object itself (for a sub-report: the data object of the place it stands in).
        /// </summary>
        object RawData { get; }
    }

    /// <summary>
    /// A report while it is processed; the sender of <see cref="Telerik.Reporting.Report.NeedDataSource"/>.
    /// </summary>
    public class Report
    {
        internal Report(object rawData)
        {
            DataObject = new RawDataObject(rawData);
        }

        public IDataObject DataObject { get; }

        /// <summary>
        /// Gets or sets the data objects the detail section is printed for in this processing.
        /// </summary>
        public object DataSource { get; set; }

        private sealed class RawDataObject : IDataObject
        {
            public RawDataObject(object rawData)
            {
                RawData = rawData;
            }

            public object RawData { get; }
        }
    }
}
