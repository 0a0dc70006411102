// Stand-in for the Telerik.Reporting package: the report definition.
namespace Telerik.Reporting
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Printing;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// A report: its sections are its <see cref="ReportItemBase.Items"/>.
    /// </summary>
    public class Report : ReportItemBase, ISupportInitialize
    {
        /// <summary>
        /// Raised while the report is processed, when it has no <see cref="DataSource"/>; the
        /// sender is the <see cref="Processing.Report"/> being processed.
        /// </summary>
        public event EventHandler NeedDataSource;

        /// <summary>
        /// Gets or sets the data objects the detail section is printed for.
        /// </summary>
        public object DataSource { get; set; }

        public Unit Width { get; set; }

        public PageSettings PageSettings { get; } = new PageSettings();

        public ReportParameterCollection ReportParameters { get; } = new ReportParameterCollection();

        public StyleSheet StyleSheet { get; } = new StyleSheet();

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected virtual void OnNeedDataSource(object sender, EventArgs e)
        {
            NeedDataSource?.Invoke(sender, e);
        }

        internal void RaiseNeedDataSource(Processing.Report report) => OnNeedDataSource(report, EventArgs.Empty);
    }

    /// <summary>
    /// Paper and margins of a report.
    /// </summary>
    public class PageSettings
    {
        public PaperKind PaperKind { get; set; } = PaperKind.A4;

        public bool Landscape { get; set; }

        public MarginsU Margins { get; set; } = new MarginsU(Unit.Inch(1D), Unit.Inch(1D), Unit.Inch(1D), Unit.Inch(1D));
    }
}
