/*
 * Compares a double binding value against an integer encoded in the converter parameter and
 * returns a boolean. The parameter's first character picks the test (<, >, = or !) and the rest is
 * the number, so "<10" with a value of 7.5 gives true.
 */
using ASSIST_Plus.Logging;
using System;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class CompareConverter : IValueConverter
    {
        #region Methodes

        #region IValueConverter-Methoden

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Only a boxed double passes this cast. A boxed int or null throws, the error is
                // logged, and the original value comes back instead of a bool.
                double valueInput = (double)value;
                string s = (string)parameter;
                string operate = s.Substring(0, 1);
                int mathParam = int.Parse(s.Substring(1));

                switch (operate)
                {
                    case "<":
                        return valueInput < mathParam;
                    case ">":
                        return valueInput > mathParam;
                    case "=":
                        return valueInput == mathParam;
                    case "!":
                        return valueInput != mathParam;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, Logging.LogMessage.SINGLELOGMESSAGE_Exception, string.Format("Der Wert {0} konnte nicht konvertiert werden.", value));
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
