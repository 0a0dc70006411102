/*
 * Maps one Visibility to another. The ConverterParameter, compared case-insensitively, picks the
 * mapping. With no parameter or an unknown one, Visible becomes Collapsed and Hidden or Collapsed
 * becomes Visible. ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public sealed class InverseVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a Visibility, because each cast below throws otherwise. For
            // "hidden", Visible becomes Hidden and Hidden or Collapsed becomes Visible.
            if (parameter?.ToString().ToLower() == "hidden")
            {
                return (Visibility)value != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
            }
            else if (parameter?.ToString().ToLower() == "hiddeninverse")
            {
                // For "hiddeninverse", Visible stays Visible and both Hidden and Collapsed become
                // Hidden.
                return (Visibility)value != Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
            }
            else if (parameter?.ToString().ToLower() == "inverse")
            {
                // For "inverse", Visible stays Visible and both Hidden and Collapsed become
                // Collapsed.
                return (Visibility)value != Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
            return (Visibility)value != Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
