/*
 * Names a group of step values and lists the value types it contains; StepAttributeGroup uses this
 * list to decide which values it creates and accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class StepAttributeGroupTypesAttribute : System.Attribute
    {
        public string Name { get; private set; }
        public List<StepAttributeValueTypes> Values { get; private set; }

        public StepAttributeGroupTypesAttribute(string name, params StepAttributeValueTypes[] values)
        {
            Name = name;
            Values = values.ToList();
        }
    }
}
