/*
 * Negates numeric binding values in both directions, so converting and then converting back
 * restores the original: 5 becomes -5 and then 5 again.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class InverseNumericConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value != null)
                switch (value)
                {
                    // Multiplying a short by -1 promotes it to int, so a short input comes back as
                    // a boxed int rather than a short.
                    case short shortV:
                        return shortV * -1;
                    case int intV:
                        return intV * -1;
                    case long longV:
                        return longV * -1;
                    case double doubleV:
                        return doubleV * -1;
                    case float floatV:
                        return floatV * -1;
                }
            // Null and any other type, such as decimal or byte, pass through unchanged.
            return value;
        }

        #endregion
        #region IValueConverter Member

        /// <summary>
        /// Mirrors Convert case for case, including the short-to-int promotion, so negation serves
        /// as its own inverse.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value != null)
                switch (value)
                {
                    case short shortV:
                        return shortV * -1;
                    case int intV:
                        return intV * -1;
                    case long longV:
                        return longV * -1;
                    case double doubleV:
                        return doubleV * -1;
                    case float floatV:
                        return floatV * -1;
                }
            return value;
        }

        #endregion
    }
}
