using ASSIST_Plus.Library.Labware.Deck;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// True only for Vertical; every other orientation gives false.
    /// </summary>
    public sealed class OrientationBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return (Orientation)value == Orientation.Vertical ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // This casts the incoming value, normally a bool, to Orientation. It does not reverse
            // the mapping done in Convert.
            return ((Orientation)value);
        }
    }
}
