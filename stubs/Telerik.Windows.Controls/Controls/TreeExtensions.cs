// Stand-in for Telerik UI for WPF: the extension methods that search the visual tree.
namespace Telerik.Windows.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Searches upwards from an element.
    /// </summary>
    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, following the visual parent and, where there is none,
        /// the logical parent; null if there is none.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = GetParent(element, true); parent != null; parent = GetParent(parent, true))
            {
                if (parent is T match)
                {
                    return match;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest visual ancestor of type T, or null.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = GetParent(element, false); parent != null; parent = GetParent(parent, false))
            {
                if (parent is T match)
                {
                    return match;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element, bool orLogical)
        {
            DependencyObject parent = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null;
            if (parent == null && orLogical && element != null)
            {
                parent = LogicalTreeHelper.GetParent(element);
            }
            return parent;
        }
    }

    /// <summary>
    /// Searches downwards from an element.
    /// </summary>
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>
        /// All visual descendants of type T, each before its own descendants, in child order.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual || element is Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The first visual descendant of type T, or null.
        /// </summary>
        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ChildrenOfType<T>().FirstOrDefault();
        }
    }
}
