/*
 * Shows a stored integer counted in hundredths as a decimal number and turns edited text back into
 * hundredths, so 1250 is shown as 12.5.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class DataValueToMMConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are neither int nor double show as 0.
            double returnValue = 0;
            if (value is int)
                returnValue = (int)value / 100.0;
            else if (value is double)
                returnValue = (double)value / 100.0;

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0.0;
            // The current culture is tried first and the invariant one second, so "12.5" still
            // parses under a culture whose decimal separator is a comma. If both attempts fail,
            // result is 0.
            if (!double.TryParse(value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo, out result))
                double.TryParse(value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out result);
            // Going through decimal keeps an input such as 0.29 at exactly 29 instead of
            // truncating a double product just below it; the int cast drops any digits beyond
            // hundredths.
            return (int)((decimal)result * 100);
        }
    }
}
