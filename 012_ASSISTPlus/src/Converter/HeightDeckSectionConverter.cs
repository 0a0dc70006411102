/*
 * Picks which location group of a step supplies the heights for an attribute section. Aspiration
 * and source-mix sections read the step's Source group, while dispense, target-mix and tip-touch
 * sections read its Target group. The section's StepAttributeGroup must come first and the Step
 * second.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using System;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class HeightDeckSectionConverter : IMultiValueConverter
    {
        #region Methods

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length >= 2)
            {
                if (values[0] is StepAttributeGroup stepAttributeGroup && values[1] is Step step)
                    switch (stepAttributeGroup.Type)
                    {
                        case StepAttributeGroupTypes.Aspiration: 
                        case StepAttributeGroupTypes.SourceMix: 
                            return step.GetValueGroup(StepAttributeGroupTypes.Source);
                        case StepAttributeGroupTypes.Dispense:
                        case StepAttributeGroupTypes.TargetMix:
                        case StepAttributeGroupTypes.TipTouchTarget:
                            return step.GetValueGroup(StepAttributeGroupTypes.Target);
                    }
            }
            // The result is null when fewer than two values arrive, when either value has the
            // wrong type, or when the section type is not one of the five mapped above.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        #endregion

        #endregion
    }
}
