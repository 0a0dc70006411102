// Stand-in for the Telerik.Reporting package: renders a report to a document.
namespace Telerik.Reporting.Processing
{
    using System;
    using System.Collections;

    /// <summary>
    /// Renders reports; the only format is "PDF".
    /// </summary>
    public class ReportProcessor
    {
        /// <summary>
        /// Renders the report of an <see cref="InstanceReportSource"/> to a PDF document.
        /// </summary>
        /// <param name="format">"PDF".</param>
        /// <param name="reportSource">The report source.</param>
        /// <param name="deviceInfo">Rendering settings; not used.</param>
        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only the PDF format is rendered, not '" + format + "'.");
            var report = (reportSource as InstanceReportSource)?.ReportDocument
                ?? throw new ArgumentException("The report source holds no report.", nameof(reportSource));
            return new RenderingResult(new PdfReportRenderer().Render(report));
        }
    }

    /// <summary>
    /// A rendered document.
    /// </summary>
    public class RenderingResult
    {
        internal RenderingResult(byte[] documentBytes)
        {
            DocumentBytes = documentBytes;
        }

        public byte[] DocumentBytes { get; }
    }
}
