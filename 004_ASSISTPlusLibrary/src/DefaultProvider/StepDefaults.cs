using ASSIST_Plus.Library.Steps.Enums.Attributes;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library.DefaultProvider
{
    /// <summary>
    /// Default values a new step takes over (Step.InsertDefaultData). The ranges override the
    /// ranges of the value type attributes.
    /// </summary>
    public class StepDefaults
    {
        public string LastDispenseType { get; set; }
        public string LastAspirationBackTo { get; set; }
        public bool VolumeConfigType { get; set; }
        public bool DispenseType { get; set; }
        public bool PreWetting { get; set; }
        public bool MixActive { get; set; }
        public bool TipTouchActive { get; set; }
        public bool TipTouchType { get; set; }

        public RangeValueAttribute AspirationSpeed { get; set; }
        public RangeValueAttribute DispenseSpeed { get; set; }
        public RangeValueAttribute AspirationDelay { get; set; }
        public RangeValueAttribute DispenseDelay { get; set; }
        public RangeValueAttribute MixSpeed { get; set; }
        public RangeValueAttribute MixCycles { get; set; }

        /// <summary> Speed of the X, Y and Z axis. </summary>
        public RangeValueAttribute Speed { get; set; }

        /// <summary> Tip change per step type; the first entry is used for step types not listed. </summary>
        [XmlArrayItem("Step")]
        public List<TipChangeDefault> TipChange { get; set; }

        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
    }

    /// <summary>
    /// The tip change choice of one step type.
    /// </summary>
    public class TipChangeDefault
    {
        /// <summary> The number of the step type (StepTypes). </summary>
        [XmlAttribute]
        public int StepType { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
