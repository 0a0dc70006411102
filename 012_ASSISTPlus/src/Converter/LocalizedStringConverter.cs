/*
 * Replaces a string, or each string in a sequence, with its localized text. Whenever the lookup
 * returns null, empty or whitespace, the original is kept instead. A sequence comes back as a new
 * list in the same order, other values pass through unchanged, and ConvertBack returns its input
 * as given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class LocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string stringvalue)
            {
                string returnValue = Extensions.ControlExtensions.GetLocalizedString(stringvalue);

                if (string.IsNullOrWhiteSpace(returnValue))
                    return value;
                else
                    return returnValue;
            }
            else if (value is IEnumerable<string> stringEnum)
            {
                List<string> result = new List<string>();
                // An empty sequence gives an empty list.
                foreach (string item in stringEnum)
                {
                    string returnValue = Extensions.ControlExtensions.GetLocalizedString(item);
                    if (string.IsNullOrWhiteSpace(returnValue))
                        result.Add(item);
                    else
                        result.Add(returnValue);
                }
                return result;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
