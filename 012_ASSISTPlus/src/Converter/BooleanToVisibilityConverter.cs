/*
 * Maps a bool to a WPF Visibility and back. The converter parameter picks the variant and is
 * compared case-insensitively: "hidden" uses Hidden for false, "hiddeninverse" and "inverse" flip
 * the mapping using Hidden or Collapsed, and any other parameter, or none, gives
 * Visible/Collapsed.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ASSIST_Plus.Converter
{
    public sealed class BooleanToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // A null parameter falls through every test to the default branch; the value must be a
            // boxed bool.
            if (parameter?.ToString().ToLower() == "hidden")
            {
                return (bool)value ? System.Windows.Visibility.Visible : Visibility.Hidden;
            }
            else if (parameter?.ToString().ToLower() == "hiddeninverse")
            {
                return (bool)value ? System.Windows.Visibility.Hidden : Visibility.Visible;
            }
            else if (parameter?.ToString().ToLower() == "inverse")
            {
                return (bool)value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            else
            {
                return (bool)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Only the two inverse parameters flip the result, so with "hidden" both Hidden and
            // Collapsed turn back into false.
            if (parameter?.ToString().ToLower() == "inverse" || parameter?.ToString().ToLower() == "hiddeninverse")
            {
                return (System.Windows.Visibility)value != System.Windows.Visibility.Visible;
            }
            else
            {
                return (System.Windows.Visibility)value == System.Windows.Visibility.Visible;
            }
        }
    }
}
