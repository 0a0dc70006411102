using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ASSIST_Plus.Utility.Attribute
{
    public static class Helper<T> where T : System.Attribute
    {
        /// <summary>
        /// One cache per attribute type T, keyed by the target value itself, so equal values share
        /// one entry. A missing attribute is stored as null.
        /// </summary>
        static ConcurrentDictionary<object, T> _caching = new ConcurrentDictionary<object, T>();

        /// <summary>
        /// Return the attribute of type T if any is defined on the target's type or enum member
        /// </summary>
        public static T GetAttribute(object target, AttributeImplementationKind kind = AttributeImplementationKind.Member)
        {
            if (_caching.TryGetValue(target, out T value)) { return value; }
            var result = default(object[]);
            switch (kind)
            {
                case AttributeImplementationKind.Class:
                    result = target.GetType().GetCustomAttributes(typeof(T), false);
                    break;
                case AttributeImplementationKind.Member:
                case AttributeImplementationKind.Enum:
                case AttributeImplementationKind.Field:
                    // Takes the first member named by target.ToString(); throws when no member has
                    // that name, such as a combined flags value.
                    result = target.GetType().GetMember(target.ToString())[0].GetCustomAttributes(typeof(T), false);
                    break;
                case AttributeImplementationKind.All:
                    result = target.GetType().GetMember(target.ToString())[0].GetCustomAttributes(typeof(T), false);
                    if (result.Length == 0)
                        result = target.GetType().GetCustomAttributes(typeof(T), false);
                    break;
            }
            // The kind is not part of the key, so a later call with another kind gets the first
            // stored result.
            _caching.TryAdd(target, result.Length == 0 ? default(T) : (T)result[0]);
            // Recursing reads the stored entry back, so concurrent callers return the same value.
            return GetAttribute(target, kind);
        }
    }
}
