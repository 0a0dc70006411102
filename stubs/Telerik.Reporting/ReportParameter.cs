// Stand-in for the Telerik.Reporting package: report parameters.
namespace Telerik.Reporting
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public enum ReportParameterType
    {
        String,
        Integer,
        Float,
        DateTime,
        Boolean
    }

    /// <summary>
    /// A value of the report, read in expressions as "= Parameters.Name.Value".
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter()
        {
        }

        public ReportParameter(string name, ReportParameterType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public ReportParameterType Type { get; set; }

        public bool Visible { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameterCollection : Collection<ReportParameter>
    {
        /// <summary>
        /// Gets the parameter of that name.
        /// </summary>
        /// <exception cref="ArgumentException">The report declares no parameter of that name.</exception>
        public ReportParameter this[string name]
        {
            get
            {
                return this.FirstOrDefault(p => p.Name == name)
                    ?? throw new ArgumentException("The report has no parameter '" + name + "'.", nameof(name));
            }
        }

        public void AddRange(ReportParameter[] parameters)
        {
            foreach (var parameter in parameters)
                Add(parameter);
        }
    }
}
