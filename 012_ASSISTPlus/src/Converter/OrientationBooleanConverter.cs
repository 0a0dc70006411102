/*
 * Lets a bool binding, such as a check box, read and set a deck Orientation.
 */
using ASSIST_Plus.Library.Labware.Deck;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// True only for Portrait; Landscape gives false.
    /// </summary>
    public sealed class OrientationBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return (Orientation)value == Orientation.Portrait ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The value must be a boxed bool; true gives Portrait and false gives Landscape.
            return (bool)value ? Orientation.Portrait : Orientation.Landscape;
        }
    }
}
