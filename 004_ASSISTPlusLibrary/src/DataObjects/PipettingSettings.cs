namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One tab of a step's settings table, either as one value column or as source and target columns.
    /// </summary>
    public class PipettingSettings
    {
        public string TabHeader { get; set; }

        public string FunctionHeader { get; set; }

        public string FunctionSource { get; set; }

        public string FunctionTarget { get; set; }

        public string SetValue { get; set; }

        public string SetValueSource { get; set; }

        public string SetValueTarget { get; set; }

        /// <summary>
        /// True when the tab does not apply to the step type.
        /// </summary>
        public bool RowVisibilityFlag { get; set; }

        /// <summary>
        /// True when the tab uses the source and target columns.
        /// </summary>
        public bool TextVisibilityFlag { get; set; }
    }
}
