using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Compares the list fields of the containers by their elements' values, as the element types
    /// have no Equals of their own. Two null lists are equal, a single null is not.
    /// </summary>
    internal static class ContainerListComparer
    {
        internal static bool AreEqual<T, TKey>(List<T> a, List<T> b, Func<T, TKey> key)
        {
            return ReferenceEquals(a, b) || (a != null && b != null && a.Select(key).SequenceEqual(b.Select(key)));
        }
    }
}
