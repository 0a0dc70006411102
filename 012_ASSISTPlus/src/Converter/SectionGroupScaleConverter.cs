/*
 * Computes a width for a deck section group by multiplying the visible zone count by a
 * per-deck-type scale factor. The truncated product is passed through MMFactorConverter, and that
 * converter's result is returned. Values arrive as zone count, scale dictionary and deck type, in
 * that order.
 */
using ASSIST_Plus.Library.Enums;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class SectionGroupScaleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // At least three values are needed. Otherwise the int 0 is returned.
            if (values.Length > 2)
            {
                int visibleZones;
                Dictionary<DeckControlType, double> scaleDictionary;
                double current;
                int wide;
                // A non-int zone count counts as zero, which makes the width 0 whatever the
                // factor.
                if (values[0] is int)
                    visibleZones = (int)values[0];
                else
                    visibleZones = 0;

                scaleDictionary = values[1] as Dictionary<DeckControlType, double>;
                if (scaleDictionary == null)
                    scaleDictionary = new Dictionary<DeckControlType, double>();

                // Without a deck type, or for deck types missing from the dictionary, the factor
                // is 1.
                current = 1;

                if (values[2] is DeckControlType deviceType && scaleDictionary.ContainsKey(deviceType))
                    current = scaleDictionary[deviceType];

                // The cast truncates toward zero: 3 zones with a factor of 1.5 give 4.5, which is
                // passed on as 4.
                wide = (int)(visibleZones * current);

                return new MMFactorConverter().Convert(wide, targetType, null, culture);
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
