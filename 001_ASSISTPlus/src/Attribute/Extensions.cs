/*
 * Extension methods for reading attributes from any value: GetAttribute hands off to Helper's
 * cached lookup, while GetDescription reflects on every call.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Utility.Attribute;

namespace ASSIST_Plus.Attribute
{
    public static class Extensions
    {
        public static T GetAttribute<T>(this object target, AttributeImplementationKind kind = AttributeImplementationKind.Member) where T : System.Attribute { return Helper<T>.GetAttribute(target, kind); }
        
        /// <summary>
        /// Takes the first DescriptionAttribute on members named by ToString(); an undecorated or
        /// combined flags value returns ToString() itself.
        /// </summary>
        public static string GetDescription(this object enumerationValue)
        => enumerationValue.GetType()
            .GetMember(enumerationValue.ToString())
            .SelectMany(mi => mi.GetCustomAttributes(false).OfType<DescriptionAttribute>(), (mi, ca) => ca.Description)
            .FirstOrDefault() ?? enumerationValue.ToString();
    }
}
