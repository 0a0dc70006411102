/*
 * Turns an int stored in hundredths into volume text, with optional rounding. The parameter picks
 * the rounding: a digit count, "pip" for rounding by the current pipette's maximum volume, or
 * "µl"/"ml" for a whole number. ConvertBack parses typed text and scales it back to hundredths.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static ASSIST_Plus.Globals;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter to convert from data to Volume (with rounding)
    /// </summary>
    public class DataValueToVolumeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int i)
            {
                // Divides by 100, so 12345 becomes 123.45, which is shown as "123.45 µl" by
                // default.
                double retVal = (double)i / 100;

                if (parameter != null && int.TryParse(parameter.ToString(), out int roundVal))
                {
                    retVal = Math.Round(retVal, roundVal);
                }
                else
                {
                    if (parameter != null
                        && parameter is string s && s.Equals("pip"))
                    {
                        // With "pip", the rounding depends on the configured pipette's MaxVolume:
                        // up to 5000 keeps 2 decimals, below 125000 keeps 1, and larger keeps 0.
                        // Without a pipette, it falls through to the plain text result.
                        if (Instance?.CurrentConfig?.Pipette != null)
                        {
                            var roundParam = 0;
                            if (Instance.CurrentConfig.Pipette.MaxVolume <= 5000)
                                roundParam = 2;
                            else if (Instance.CurrentConfig.Pipette.MaxVolume < 125000)
                                roundParam = 1;

                            retVal = Math.Round(retVal, roundParam);

                            return $"{retVal} µl";
                        }
                    }

                    if (parameter != null && parameter is string)
                    {
                        // "µl" and "ml" return a rounded double instead of text. Math.Round rounds
                        // to even here, so 250000 with "ml" becomes 2500, then 2.5, then 2.
                        if (parameter.ToString().Equals("µl"))
                        {
                            return Math.Round(retVal, 0);
                        }

                        if (parameter.ToString().Equals("ml"))
                        {
                            retVal /= 1000;
                            return Math.Round(retVal, 0);
                        }
                    }
                }

                return $"{retVal} µl";
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int retVal = 0;
            double nr = 0;
            // Tries the current culture first and then the invariant one. Under a comma-decimal
            // culture, "1.5" fails the first parse and gives 1.5 on the second. If both fail, nr
            // stays 0.
            if (!double.TryParse(value.ToString(), System.Globalization.NumberStyles.AllowLeadingSign
                    | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out nr))
                double.TryParse(value.ToString(), System.Globalization.NumberStyles.AllowLeadingSign
                    | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out nr);

            // Scales to hundredths and truncates toward zero, so "12.345" gives 1234.
            retVal = (int)((decimal)nr * 100);


            if (parameter != null && parameter is string && parameter.ToString().Equals("ml"))
                retVal *= 1000;


            return retVal;
        }
    }
}
