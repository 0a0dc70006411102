/*
 * Produces step texts and images for the UI. A step collection gives a "+ n more" summary beyond
 * the first three steps. A StepTypes value gives an image path or localized text, chosen by the
 * parameter, and a StepAttributeGroupTypes value gives a localized tab header.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ASSIST_Plus.Extensions;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Converter for step information
    /// </summary>
    public class StepInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<Step> stepCollection)
            {
                // Three steps are shown elsewhere, so 5 steps give "+ 2" followed by the localized
                // suffix; 3 or fewer give an empty string.
                int nonDisplayedSteps = stepCollection.Count() - 3;
                if (nonDisplayedSteps > 0)
                {
                    return $"+ {nonDisplayedSteps} {ControlExtensions.GetLocalizedString("LastUsed_AdditionalSteps", null, culture)}";
                }
                else
                {
                    return string.Empty;
                }
            }

            if (parameter is string paramString)
            {
                if (value is StepTypes stepType)
                {
                    switch (paramString.ToLower())
                    {
                        case "icon":
                            // The image path uses the enum member name as the file name.
                            return "/VIALAB;component/Images/Steps/" + stepType + ".png";
                        case "shorttext":
                            // Localized entries hold a literal backslash-n, which is replaced with
                            // a real line break.
                            return ControlExtensions.GetLocalizedString("Steps_" + stepType + "_ShortText", null, culture).Replace("\\n", Environment.NewLine);
                        case "application":
                            return ControlExtensions.GetLocalizedString("Steps_" + stepType + "_Applications", null, culture).Replace("\\n", Environment.NewLine);
                        case "description":
                            return ControlExtensions.GetLocalizedString("Steps_" + stepType + "_Description", null, culture).Replace("\\n", Environment.NewLine);
                    }
                }
                else if (value is StepAttributeGroupTypes stepTab)
                {
                    // For group types, any string parameter selects the header key; its content is
                    // not checked.
                    return ControlExtensions.GetLocalizedString("Steps_TabHeader_" + stepTab, null, culture).Replace("\\n", Environment.NewLine); ;
                }

            }

            // A StepTypes value with an unknown parameter, and any other value, falls back to
            // ToString; null gives an empty string.
            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
