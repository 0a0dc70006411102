/*
 * Names a step type and lists the attribute groups it is made of, copying the params array into a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class StepTypesAttribute : System.Attribute
    {
        public StepTypesAttribute (string name, params StepAttributeGroupTypes[] groups)
        {
            Name = name;
            Groups = groups.ToList();
        }

        public string Name { get; private set; }
        public List<StepAttributeGroupTypes> Groups { get; private set; }
    }
}
