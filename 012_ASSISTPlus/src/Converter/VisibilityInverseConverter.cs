/*
 * Inverts a Visibility for one-way bindings; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for Visibility
    /// </summary>
    public sealed class VisibilityInverseConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps to Collapsed; both Hidden and Collapsed map to Visible. The value
            // must be a Visibility for the unboxing cast.
            return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
