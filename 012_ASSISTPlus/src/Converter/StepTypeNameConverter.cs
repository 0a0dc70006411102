/*
 * Turns a step type number into the name of its StepTypes member.
 */
using ASSIST_Plus.Library.Steps.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for StepTypes
    /// </summary>
    public class StepTypeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matches only a boxed ushort, so a boxed int gives an empty string. A number with no
            // named member prints as digits.
            if (value is ushort val)
            {
                return ((StepTypes)val).ToString();
            }

            return string.Empty;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
