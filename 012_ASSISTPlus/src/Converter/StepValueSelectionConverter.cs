/*
 * For a StepAttributeGroup, it returns the value item named by a StepAttributeValueTypes
 * parameter; for a Step, it returns the group named by a StepAttributeGroupTypes parameter. A
 * Visibility target only needs to know whether anything was found.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class StepValueSelectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = null;
            if (value != null)
            {
                if (value is StepAttributeGroup stepGroup)
                {
                    // Enum.TryParse here is case-sensitive. An unknown name, a missing parameter
                    // or any other value type leaves result null.
                    if (!string.IsNullOrWhiteSpace(parameter?.ToString()) && Enum.TryParse(parameter.ToString(),
                        out StepAttributeValueTypes attributeValueType))
                        result = stepGroup.GetValueItem(attributeValueType);
                }
                else if (value is Step step)
                {
                    if (!string.IsNullOrWhiteSpace(parameter?.ToString()) && Enum.TryParse(parameter.ToString(),
                        out StepAttributeGroupTypes stepGroupType))
                        result = step.GetValueGroup(stepGroupType);
                }
            }

            // If something was found the result is Visible, otherwise Collapsed.
            if (targetType == typeof(Visibility))
                return result != null ? Visibility.Visible : Visibility.Collapsed;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
