/*
 * Carries the type of the value whose contents changed, passed by StepAttributeValue.SetValue when
 * it raises StepValueChanged.
 */
using ASSIST_Plus.Library.Steps.Enums;
using System;

namespace ASSIST_Plus.Library.Steps
{
    public class StepValueChangedEventArgs : EventArgs
    {
        public StepValueChangedEventArgs(StepAttributeValueTypes type)
        {
            ChangedValueType = type;
        }

        public StepAttributeValueTypes ChangedValueType { get; private set; }
    }
}
