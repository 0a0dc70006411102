using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ASSIST_Plus.Utility
{
    /// <summary>
    /// Helpers for collections, disposing and copying used throughout the application.
    /// </summary>
    public static class Extensions
    {
        #region Collections

        /// <summary>
        /// True for null or for a sequence without elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A copy, so the action may remove the element from the source.
            foreach (var item in source.ToList())
                action(item);
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// The sequence without the given element.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T element)
        {
            return source.Where(i => !Equals(i, element));
        }

        /// <summary>
        /// Sorts the collection in place, so bindings to it stay intact.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, IComparer<T> comparer)
        {
            var sorted = collection.OrderBy(i => i, comparer).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                var oldIndex = collection.IndexOf(sorted[i]);
                if (oldIndex != i)
                    collection.Move(oldIndex, i);
            }
        }

        public static string ToListString<T>(this IEnumerable<T> source)
        {
            return source == null ? string.Empty : string.Join(", ", source);
        }

        #endregion

        #region Dispose

        public static void DisposeIfNotNull(this object obj)
        {
            (obj as IDisposable)?.Dispose();
        }

        public static void DisposeList<T>(this IEnumerable<T> source)
        {
            if (source == null) return;
            foreach (var item in source.ToList())
                item.DisposeIfNotNull();
        }

        public static void DisposeDictionary<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null) return;
            foreach (var pair in dictionary.ToList())
            {
                pair.Key.DisposeIfNotNull();
                pair.Value.DisposeIfNotNull();
            }
            dictionary.Clear();
        }

        #endregion

        #region Copy

        /// <summary>
        /// Deep copy of the object's own type.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            return Clone<T>((object)source);
        }

        /// <summary>
        /// Deep copy of the object's own type, returned as T: an XmlSerializer round trip in the
        /// form the configuration files are written and read in, so [XmlIgnore] members start
        /// empty and are rebuilt as after loading a file.
        /// </summary>
        public static T Clone<T>(this object source)
        {
            if (source == null) return default(T);
            var serializer = new XmlSerializer(source.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, source);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }

        #endregion
    }
}
