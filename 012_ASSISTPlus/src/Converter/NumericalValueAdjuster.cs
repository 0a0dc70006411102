/*
 * Shifts a number by the amount given in the parameter and shifts it back on return, so the value
 * 10 with the parameter "-2" shows 8, and 8 converts back to 10.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class NumericalValueAdjuster : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the parameter and the value are parsed with the current culture. If either
            // fails to parse, the value passes through unchanged; otherwise the result is a
            // double.
            if (!double.TryParse(parameter?.ToString(), out double pValue))
                return value;

            if (!double.TryParse(value?.ToString(), out double actualValue))
                return value;

            return actualValue + pValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!double.TryParse(parameter?.ToString(), out double pValue))
                return value;

            if (!double.TryParse(value?.ToString(), out double actualValue))
                return value;

            return actualValue - pValue;
        }
    }
}
