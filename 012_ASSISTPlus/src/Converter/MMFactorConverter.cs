/*
 * Scales an int measurement for display. With a numeric parameter, parsed invariantly, it
 * delegates to Measurements.CalcPixel with that factor; otherwise it multiplies by 0.05, so 200
 * becomes 10.0.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class MMFactorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            // The parameter is parsed with the invariant culture.
            if (parameter is string pStr && !string.IsNullOrWhiteSpace(pStr)
                && double.TryParse(pStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double mult))
                return Measurements.CalcPixel((int)value, mult);

            return ((int)value) * 0.05;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // ConvertBack ignores the parameter and divides by 0.05, turning 10 back into 200; it
            // expects a boxed int.
            return ((int)value) / 0.05;
        }
    }
}
