/*
 * Describes a numeric input whose limits and step are stored as integers and read back divided by
 * Faktor, so fractional values can be declared with integer attribute arguments. ForceOverride
 * replaces the stored range from a RangeValueAttribute.
 */
using System;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class NumericValueAttribute : System.Attribute
    {
        public NumericValueAttribute(int defaultValue, int min, int max, int faktor, int stepRange, int decimalDigits, string unit)
        {
            DefaultValue = defaultValue;
            Faktor = faktor;
            DecimalDigits = decimalDigits;
            Unit = unit;
            _min = min;
            _max = max;
            _stepRange = stepRange;
            if (System.Diagnostics.Debugger.IsAttached)
            {
                if (faktor < 1)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Copies the new values in raw integer units and keeps Faktor, so MinValue 20 with Faktor
        /// 10 yields Minimum 2.0.
        /// </summary>
        public void ForceOverride(RangeValueAttribute newValues)
        {
            _max = newValues.MaxValue;
            _min = newValues.MinValue;
            DefaultValue = newValues.DefaultValue;
            _stepRange = newValues.StepRange;
        }

        /// <summary>
        /// Stored as given, not divided by Faktor.
        /// </summary>
        public int DefaultValue { get; private set; }

        private double _min;
        /// <summary>
        /// Example: min 5 with Faktor 10 gives Minimum 0.5.
        /// </summary>
        public double Minimum => _min / (double)Faktor;

        private double _max;
        public double Maximum => _max / (double)Faktor;
        public int Faktor { get; private set; }

        private double _stepRange;
        public double StepRange => _stepRange / (double)Faktor;

        public int DecimalDigits { get; private set; }
        public string Unit { get; private set; }
    }
}
