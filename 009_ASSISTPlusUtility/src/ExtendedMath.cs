using System;

namespace ASSIST_Plus.Utility
{
    /// <summary>
    /// Math helpers missing in <see cref="Math"/>.
    /// </summary>
    public static class ExtendedMath
    {
        /// <summary>
        /// Limits the value to the range from min to max, e.g. 12 in 0..10 gives 10.
        /// </summary>
        public static double Clip(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }
    }
}
