/*
 * Gives the nominal volume text for a labware item shown in the selection list.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tubeholder;
using Plate = ASSIST_Plus.Library.Labware.Plate.Plate;
using Reservoir = ASSIST_Plus.Library.Labware.Reservoir.Reservoir;
using Tip = ASSIST_Plus.Library.Labware.Tips.Tip;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for all items in Labware selection to get the volume (ListBoxItem.Content contains the labware)
    /// </summary>
    public class VolumeSelectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal = string.Empty;

            // The first matching type case wins. An unmatched value, including null, returns an
            // empty string.
            switch (value)
            {
                case Pipette pip:
                    // Passing a null parameter gives the plain text form, so an int of 20000 shows
                    // as "200 µl". A volume that is not an int yields an empty string.
                    retVal = new DataValueToVolumeConverter().Convert(pip.PipetteDefaultVolume, null, null, null).ToString();
                    break;
                case Tip tip:
                    retVal = new DataValueToVolumeConverter().Convert(tip.Volume, null, null, null).ToString();
                    break;
                case Reservoir res:
                    // Reservoir volumes are divided by 1000 and then by 100 and shown in ml, so
                    // 30000000 gives "300 ml".
                    retVal = $"{res.Wells.NominalWellVolume / 1000 / 100} ml";
                    break;
                case Tubeholder tub:
                    retVal = new DataValueToVolumeConverter().Convert(tub.Wells.NominalWellVolume, null, null, null).ToString();
                    break;
                case Plate plate:
                    retVal = new DataValueToVolumeConverter().Convert(plate.Wells.NominalWellVolume, null, null, null).ToString();
                    break;

            }



            // The result is always a string, never null.
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
