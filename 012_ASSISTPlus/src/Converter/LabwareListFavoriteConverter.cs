/*
 * Links a LabwareListControl to the user's show-favorites setting for its labware type. Convert
 * reads the setting from the global user config, and ConvertBack changes it and saves the config.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Logging;
using System;
using System.Globalization;
using System.Windows.Data;
using static ASSIST_Plus.Globals;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for LabwareList favorite => show LabwareType based in user setting
    /// </summary>
    public sealed class LabwareListFavoriteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LabwareListControl ctrl && ctrl.LabwareType != null)
            {
                return Instance.UserConfig.GetLabwareShowFavorite(ctrl.LabwareType);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Runs only when the value being written back is the control itself with a set
            // LabwareType. It returns false whatever the setting now is.
            if (value is LabwareListControl ctrl && ctrl.LabwareType != null)
            {
                Instance.UserConfig.ChangeLabwareShowFavorite(ctrl.LabwareType);
                Instance.SaveUserConfig();
            }
            return false;
        }
    }
}
