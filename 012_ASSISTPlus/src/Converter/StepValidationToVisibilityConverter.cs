/*
 * Marks step attribute tabs that still hold invalid attributes. A non-empty collection in the
 * group dictionary means that group needs fixing. A Brush target gets the header color, chosen by
 * whether the tab is selected; otherwise the result is Visible when a fix is needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter to mark the TabItem header if any StepAttributes are non valid
    /// </summary>
    public class StepValidationToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //true => invalid
            bool fixit = false;


            // The second value must be exactly a Dictionary<StepAttributeGroupTypes, ICollection>;
            // any other type leaves the flag false.
            if (values.Length >= 2
                && values[1] is Dictionary<StepAttributeGroupTypes, ICollection> attributeGroups)
            {
                try
                {

                    if (values[0] is StepAttributeGroupTypes headerType)
                    {
                        // When the first value names a group, only that group is checked;
                        // otherwise every group is.
                        if (attributeGroups.ContainsKey(headerType)
                            && attributeGroups[headerType]?.Count > 0)
                        {
                            fixit = true;
                        }
                    }
                    else
                    {

                        // A null group here counts as empty, as in the other branches.
                        if (attributeGroups.Any(v => v.Value?.Count > 0))
                        {
                            fixit = true;
                        }
                    }

                }
                catch (InvalidOperationException e)
                {
                    // On InvalidOperationException the exception is logged and the flag keeps its
                    // value so far.
                    Logger.Exception(e);
                }

            }


            //Red color
            if (targetType == typeof(Brush))
            {
                if (values.Length >= 3 && values[2] is bool selected && selected)
                {
                    return Application.Current.FindResource("DarkGreyBrush") as SolidColorBrush;
                }

                return new SolidColorBrush { Color = (Color)ColorConverter.ConvertFromString("#FFE30614") };
            }


            // A Visibility is returned for every target type except Brush.
            return fixit ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
