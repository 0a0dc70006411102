/*
 * Maps a Visibility to a bool and back, with an optional inverse mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for visibility to boolean
    /// </summary>
    public sealed class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility b)
            {
                // "inverse" is matched case-insensitively. Hidden counts as not visible, so in
                // normal mode it gives false.
                return parameter?.ToString().ToLower() == "inverse"
                    ? b != Visibility.Visible 
                    : b == Visibility.Visible;
            }

            return false;

        }

        /// <summary>
        /// A round trip does not keep Hidden: it becomes false here, then comes back as Collapsed.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack returns a Visibility. It throws if value is not a
            // bool.
            return parameter?.ToString().ToLower() == "inverse" 
                ? ((bool)value ? Visibility.Collapsed : Visibility.Visible) 
                : ((bool)value ? Visibility.Visible : Visibility.Collapsed);
        }
    }
}
