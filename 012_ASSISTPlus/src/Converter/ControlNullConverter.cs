/*
 * Shows a localized "Description_NoFound" text in place of a null or empty bound value and passes
 * every other value through unchanged. Converting back is not supported.
 */
using ASSIST_Plus.Library;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class ControlNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the string form is tested, so any object whose ToString() returns an empty
            // string also gets the placeholder.
            if(value == null || value.ToString() == string.Empty)
            {
                return Library.Library.GetLocalizedString.Invoke("Description_NoFound");
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
