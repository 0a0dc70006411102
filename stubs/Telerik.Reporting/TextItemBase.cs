// Stand-in for the Telerik.Reporting package: items showing text.
namespace Telerik.Reporting
{
    /// <summary>
    /// An item showing the text of its value: a literal, or an expression starting with "=".
    /// </summary>
    public abstract class TextItemBase : ReportItem
    {
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the format applied to the value, e.g. "{0:N2}".
        /// </summary>
        public string Format { get; set; }

        public bool CanGrow { get; set; } = true;

        public bool TextWrap { get; set; } = true;
    }

    public class TextBox : TextItemBase
    {
    }

    /// <summary>
    /// A text item whose value may hold HTML; line breaks are kept, other tags are dropped.
    /// </summary>
    public class HtmlTextBox : TextItemBase
    {
    }
}
