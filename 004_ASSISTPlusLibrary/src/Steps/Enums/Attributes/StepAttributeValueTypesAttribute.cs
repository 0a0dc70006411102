/*
 * Declares, for one step value type, its name, its default value and the .NET type its value must
 * have. StepAttributeValue checks GetValue and SetValue against ValueType, deserializes ValueText
 * into it, and copies DefaultValue into each newly created value.
 */
using ASSIST_Plus.Utility.Attribute;
using System;
using System.Linq.Expressions;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class StepAttributeValueTypesAttribute : System.Attribute
    {
        /// <summary>
        /// Leaves RecalculateVolumes, RecalculateHeights and ValidateAllSteps false.
        /// </summary>
        public StepAttributeValueTypesAttribute(string name, object defaultValue, Type valueType, params StepAttributeGroupTypes[] validation)
        {
            Name = name;
            ValueType = valueType;
            DefaultValue = defaultValue;
            ValidationTabs = validation;
        }

        public StepAttributeValueTypesAttribute(string name, object defaultValue, Type valueType, bool recalculateVolumes, bool validateAllSteps, bool recalculateHeights,
            params StepAttributeGroupTypes[] validation)
        {
            Name = name;
            ValueType = valueType;
            DefaultValue = defaultValue;
            ValidationTabs = validation;
            ValidateAllSteps = validateAllSteps;
            RecalculateVolumes = recalculateVolumes;
            RecalculateHeights = recalculateHeights;
        }

        public string Name { get; private set; }
        public object DefaultValue { get; private set; }
        public Type ValueType { get; private set; }
        public bool RecalculateVolumes { get; private set; }
        public bool RecalculateHeights { get; private set; }
        public bool ValidateAllSteps { get; private set; }
        /// <summary>
        /// Group types passed as the trailing params array of either constructor.
        /// </summary>
        public StepAttributeGroupTypes[] ValidationTabs { get; private set; }
    }
}
