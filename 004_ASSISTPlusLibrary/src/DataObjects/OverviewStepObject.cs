using System.Collections.Generic;

namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One page of the report's step overview.
    /// </summary>
    public class OverviewStepObject
    {
        public List<StepObject> OverviewStepList { get; set; }
    }
}
