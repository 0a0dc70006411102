/*
 * Describes a drop-down value by a default entry and the allowed entries, copied from the params
 * array into a list; the default is not checked against that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class DropDownValueAttribute : System.Attribute
    {
        public DropDownValueAttribute(string defaultValue, params string[] values)
        {
            DefaultValue = defaultValue;
            Values = values.ToList();
        }

        public string DefaultValue { get; private set; }
        public List<string> Values { get; private set; }
    }
}
