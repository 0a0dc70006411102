/*
 * Decides whether a column of the labware list is shown, returning a bool. It reads three bound
 * values in a fixed order: the labware collection, the edit-mode flag and the column. Some columns
 * are fixed, some follow edit mode, and the rest depend on which labware types the collection
 * holds.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Utils;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for boxes in LabwareListControl
    /// </summary>
    public class ColumnVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least three values, with a bool second and a LabwareListColumns third;
            // otherwise the method falls through to false.
            if (values.Length >= 3 && values[1] is bool isEdit && values[2] is LabwareListColumns column)
            {
                switch (column)
                {
                    case LabwareListColumns.Icon:
                    case LabwareListColumns.PartNumber:
                        return true;
                    case LabwareListColumns.Manufacturer:
                    case LabwareListColumns.Description:
                        // Manufacturer and Description are hidden as soon as the collection holds
                        // any Pipette or any Tip. A list holding one Pipette gives false here,
                        // while a value that is not enumerable gives true.
                        if (values[0] is IEnumerable labwareCollection)
                        {
                            return labwareCollection.OfType<Pipette>().Any() == false
                                && labwareCollection.OfType<Tip>().Any() == false;
                        }

                        return true;
                    case LabwareListColumns.FavIxveren:
                        return true;
                    case LabwareListColumns.Action:
                        // Both branches return isEdit, so the Action column shows only in edit
                        // mode, whatever the collection holds.
                        if (values[0] is IEnumerable lAction && lAction.OfType<Pipette>().Any() == false
                            && lAction.OfType<Tip>().Any() == false)
                        {
                            return isEdit;
                        }

                        return isEdit;
                    case LabwareListColumns.Channels:
                        // Channels shows only when at least one Pipette is present, and is hidden
                        // when the first value is not enumerable.
                        if (values[0] is IEnumerable lPip)
                        {
                            return lPip.OfType<Pipette>().Any();
                        }

                        return false;
                    case LabwareListColumns.MaxVolume:
                        // MaxVolume is hidden when any Deck is present; for a list of plates it
                        // stays visible.
                        if (values[0] is IEnumerable lVol)
                        {
                            return lVol.OfType<Deck>().Any() == false;
                        }

                        return true;

                }
            }

            // Columns not named in the switch, and inputs that fail the guard, are hidden.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
