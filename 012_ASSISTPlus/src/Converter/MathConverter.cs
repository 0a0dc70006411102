/*
 * Applies one arithmetic operation to a double binding value. The operator comes from the first
 * character of the parameter and an integer operand from the rest, so "/4" turns 10.0 into 2.5 and
 * "+-3" adds minus three.
 */
using ASSIST_Plus.Logging;
using System;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class MathConverter : IValueConverter
    {
        #region Methodes

        #region IValueConverter-Methoden

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double valueInput = (double)value;
                string s = (string)parameter;
                string operate = s.Substring(0, 1);
                int mathParam = int.Parse(s.Substring(1));

                switch (operate)
                {
                    case "+":
                        return valueInput + mathParam;
                    case "-":
                        return valueInput - mathParam;
                    case "/":
                        // The division is done in double arithmetic, so "/0" produces infinity
                        // instead of throwing.
                        return valueInput / mathParam;
                    case "*":
                        return valueInput * mathParam;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, Logging.LogMessage.SINGLELOGMESSAGE_Exception, string.Format("Der Wert {0} konnte nicht konvertiert werden.", value));
            }
            // An unknown operator, a non-double value, or a null or malformed parameter all end
            // here and hand back the unchanged input. Those that throw are logged first.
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
