/*
 * Sizes and shows list-box item parts from two values: whether the item is stored, and a
 * Visibility. A GridLength target gets a fixed 50 or Auto width. Any other target gets a
 * Visibility that passes through the second value for stored items, or for unstored ones when the
 * parameter is "edit".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ASSIST_Plus.Library.Labware;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Listener on Favorite + Edit
    /// Used when an adding a new labware => used as ItemTemplate
    /// </summary>
    public sealed class LabwareListBoxItemVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(GridLength))
            {
                if (values.Length >= 2)
                {
                    // A null first value or a Visible second value gives a 50-pixel length; every
                    // other case gets Auto.
                    if ((values[0] == null || (values[1] is Visibility v && v == Visibility.Visible)))
                    {
                        return new GridLength(50);
                    }

                    return GridLength.Auto;
                }

                return GridLength.Auto;
            }
            else if (values.Length >= 2)
            {
                bool stored = false;
                Visibility visible = Visibility.Collapsed;
                // The first value counts as stored if it is true or if it is any
                // ILabwareComponent; otherwise it stays false.
                if (values[0] is bool b)
                {
                    stored = b;
                }
                else if (values[0] is ILabwareComponent)
                {
                    stored = true;
                }

                if (values[1] is Visibility v)
                {
                    visible = v;
                }

                // With no parameter, only stored items pass the incoming visibility through.
                if (string.IsNullOrWhiteSpace(parameter?.ToString()))
                {
                    return (stored) ? visible : Visibility.Collapsed;
                }

                // "edit" is matched case-insensitively and inverts the rule, so only unstored
                // items show. Any other parameter falls through to Collapsed.
                if (parameter.ToString().ToLower() == "edit")
                {
                    return (!stored) ? visible : Visibility.Collapsed;
                }

            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
