using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ASSIST_Plus.Utility.Attribute
{
    public static class Helper<T> where T : System.Attribute
    {
        /// <summary>
        /// One cache per attribute type T, keyed by the target value and the kind, so equal values share
        /// one entry per kind. A missing attribute is stored as null.
        /// </summary>
        static ConcurrentDictionary<object, T> _caching = new ConcurrentDictionary<object, T>();

        /// <summary>
        /// Return the attribute of type T if any is defined on the target's type or enum member
        /// </summary>
        public static T GetAttribute(object target, AttributeImplementationKind kind = AttributeImplementationKind.Member)
        {
            if (_caching.TryGetValue(Tuple.Create(target, kind), out T value)) { return value; }
            var result = default(object[]);
            switch (kind)
            {
                case AttributeImplementationKind.Class:
                    result = target.GetType().GetCustomAttributes(typeof(T), false);
                    break;
                case AttributeImplementationKind.Member:
                case AttributeImplementationKind.Enum:
                case AttributeImplementationKind.Field:
                    // Takes the first member named by target.ToString(); no attribute when no member has
                    // that name, such as a combined flags value.
                    var members = target.GetType().GetMember(target.ToString());
                    result = members.Length == 0 ? new object[0] : members[0].GetCustomAttributes(typeof(T), false);
                    break;
                case AttributeImplementationKind.All:
                    members = target.GetType().GetMember(target.ToString());
                    result = members.Length == 0 ? new object[0] : members[0].GetCustomAttributes(typeof(T), false);
                    if (result.Length == 0)
                        result = target.GetType().GetCustomAttributes(typeof(T), false);
                    break;
            }
            // The kind is part of the key, so each kind keeps its own stored result.
            _caching.TryAdd(Tuple.Create(target, kind), result.Length == 0 ? default(T) : (T)result[0]);
            // Recursing reads the stored entry back, so concurrent callers return the same value.
            return GetAttribute(target, kind);
        }
    }
}
