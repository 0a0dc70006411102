/*
 * Has no constructor, so its flags and counts are set as named arguments where the attribute is
 * applied and otherwise stay false or 0.
 */
using System;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class TransferAttribute : System.Attribute
    {
        public bool SourceVariable { get; set; }
        public int SourceCount { get; set; }
        public bool TargetVariable { get; set; }
        public int TargetCount { get; set; }
        public bool BothSidesEqual { get; set; }
    }
}
