/*
 * Maps well spacing data to spacing icon controls and back, choosing the direction from the target
 * type. A collection target turns a list of SpacingInformation into icons. An IconControl target
 * turns one SpacingInformation into one icon. A SpacingInformation target finds the entry that
 * matches an icon, in a list passed as the parameter. The WellDiff values 1 to 4 map one-to-one
 * onto SpacingIcon_1 to SpacingIcon_4.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Controls.Icons;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for SpacingInformation collection into Icon collection
    /// </summary>
    public class SpacingToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(ObservableCollection<IconControl>))
            {
                ObservableCollection<IconControl> icons = new ObservableCollection<IconControl>();
                // Accepts either a List or an ObservableCollection of SpacingInformation; anything
                // else, including null, leaves the result collection empty.
                var spacings = value as List<SpacingInformation> ?? (value as ObservableCollection<SpacingInformation>)?.ToList();
                if (spacings != null)
                {
                    foreach (SpacingInformation sInf in spacings)
                    {
                        // A WellDiff outside 1 to 4 is skipped, so the icon list can be shorter
                        // than the input list.
                        switch (sInf.WellDiff)
                        {
                            case 1:
                                icons.Add(new SpacingIcon_1());
                                break;
                            case 2:
                                icons.Add(new SpacingIcon_2());
                                break;
                            case 3:
                                icons.Add(new SpacingIcon_3());
                                break;
                            case 4:
                                icons.Add(new SpacingIcon_4());
                                break;
                        }
                    }
                }

                return icons;
            }
            else if (targetType == typeof(IconControl))
            {
                // A value that is not a SpacingInformation, or one whose WellDiff is outside 1 to
                // 4, falls through to null.
                if (value is SpacingInformation sInf)
                {
                    switch (sInf.WellDiff)
                    {
                        case 1:
                            return new SpacingIcon_1();
                        case 2:
                            return new SpacingIcon_2();
                        case 3:
                            return new SpacingIcon_3();
                        case 4:
                            return new SpacingIcon_4();
                    }
                }
            }
            else if (targetType == typeof(SpacingInformation))
            {
                // In this direction the spacing list comes from the converter parameter, not the
                // value.
                var sInfs = parameter as List<SpacingInformation> ?? (parameter as ObservableCollection<SpacingInformation>)?.ToList();
                if (sInfs != null)
                {

                    // Returns the first entry with the icon's WellDiff. For example, a
                    // SpacingIcon_2 matches the first entry with WellDiff 2, or null if none has
                    // it.
                    switch (value)
                    {
                        case SpacingIcon_1 _:
                            return sInfs.FirstOrDefault(s => s.WellDiff == 1);
                        case SpacingIcon_2 _:
                            return sInfs.FirstOrDefault(s => s.WellDiff == 2);
                        case SpacingIcon_3 _:
                            return sInfs.FirstOrDefault(s => s.WellDiff == 3);
                        case SpacingIcon_4 _:
                            return sInfs.FirstOrDefault(s => s.WellDiff == 4);
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Always returns null; reverse lookups go through Convert with a SpacingInformation target
        /// type.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
