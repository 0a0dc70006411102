using System;

namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One row of a step's pipetting summary: volume, wells, start heights and sections.
    /// </summary>
    public class PipettingSummery
    {
        public Guid StepId { get; set; }

        public string Volume { get; set; }

        public string SourceRowAndColumn { get; set; }

        public string TargetRowAndColumn { get; set; }

        public string SourceStartHeight { get; set; }

        public string TargetStartHeight { get; set; }

        public string SourcePosition { get; set; }

        public string TargetPosition { get; set; }

        public int StepCounter { get; set; }

        /// <summary>
        /// True for mix rows, which have a target only.
        /// </summary>
        public bool ColumnVisibilityFlag { get; set; }
    }
}
