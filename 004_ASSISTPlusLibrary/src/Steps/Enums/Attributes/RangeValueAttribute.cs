/*
 * Carries a default, minimum, maximum and step as plain integers. The parameterless constructor
 * and public XmlElement setters let XmlSerializer read them, and ForceOverride copies all four
 * from another instance.
 */
using System;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class RangeValueAttribute : System.Attribute
    {
        #region Constructor

        public RangeValueAttribute(){}
        public RangeValueAttribute(int defaultValue, int min, int max, int step)
        {
            DefaultValue = defaultValue;
            MinValue = min;
            MaxValue = max;
            StepRange = step;
        }
        #endregion

        #region Properties
        [XmlElement]
        public int DefaultValue { get; set; }
        [XmlElement]
        public int MinValue { get; set; }
        [XmlElement]
        public int MaxValue { get; set; }
        [XmlElement]
        public int StepRange { get; set; }
        #endregion

        /// <summary>
        /// Also called from StepAttributeValue.ApplyRangeDefaultValues on the attribute read from
        /// the value type.
        /// </summary>
        public void ForceOverride(RangeValueAttribute newValues)
        {
            MaxValue = newValues.MaxValue;
            MinValue = newValues.MinValue;
            DefaultValue = newValues.DefaultValue;
            StepRange = newValues.StepRange;
        }
    }
}
