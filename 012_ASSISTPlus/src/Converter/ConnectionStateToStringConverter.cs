/*
 * Builds the display text for a connection state: it localizes the key "Download_Status_" plus the
 * value's ToString() and puts the localized "Download_Status" label in front. It converts one way
 * only.
 */
using ASSIST_Plus.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class ConnectionStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws at ToString(). A state with no resource entry comes back as
            // "Key: Download_Status_<state>" from GetLocalizedString.
            var valueAsString = $"Download_Status_{value.ToString()}".GetLocalizedString();
            return $"{"Download_Status".GetLocalizedString()} {valueAsString}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
