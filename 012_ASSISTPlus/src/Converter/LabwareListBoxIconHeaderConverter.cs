/*
 * Builds a localized header for a labware list from the element type of the bound collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// See usage in WPF
    /// </summary>
    public class LabwareListBoxIconHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<LabwareBase> collection)
            {
                // Takes the first generic argument of the collection's runtime type. For example,
                // a List<Plate> gives the key "Control_LabwareList_Header_Plate".
                Type t = collection.GetType().GetGenericArguments()[0];

                return ControlExtensions.GetLocalizedString("Control_LabwareList_Header_" + t.Name);
            }
            
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
