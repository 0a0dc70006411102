/*
 * Markup extension that turns an enum type into a string list for XAML, one entry per value, built
 * from GetDescription and GetLocalizedString.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using static ASSIST_Plus.Attribute.Extensions;
using static ASSIST_Plus.Extensions.ControlExtensions;

namespace ASSIST_Plus.Extensions
{
    public class EnumItemSourceExtension:MarkupExtension
    {
        private readonly Type _type;

        public EnumItemSourceExtension(Type type)
        {
            _type = type;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            List<string> list = new List<string>();

            // Values come in ascending numeric order; a non-enum type makes GetValues throw
            // ArgumentException.
            foreach (Enum v in Enum.GetValues(_type))
                list.Add(v.GetDescription().GetLocalizedString());

            return list;
        }
    }
}
