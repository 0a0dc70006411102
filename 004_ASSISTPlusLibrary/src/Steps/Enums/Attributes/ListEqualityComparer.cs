/*
 * Compares two lists of ConfigBase items for StepAttributeValue.Compare. They count as equal only
 * when both are null or empty, or when the lengths match, no item of the second list has unsaved
 * changes, and the items are equal in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Logic.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class ListEqualityComparer<T> where T: ConfigBase
    {
        public bool Compare(IEnumerable x, IEnumerable y)
        {
            // Null or a list of another element type on either side yields false here, even though
            // the typed overload treats two nulls as equal.
            if (x is IEnumerable<T> listX && y is IEnumerable<T> listY)
                return Compare(listX, listY);
            return false;
        }

        public bool Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            if (x.IsNullOrEmpty())
                return y.IsNullOrEmpty();

            if (y.IsNullOrEmpty())
                return false;

            if (x.Count() != y.Count())
                return false;

            // Pending edits in the new list make it count as changed even when its items equal the
            // old ones.
            if (y.Any(i => i.UnsavedChanges()))
                return false;
            
            return y.SequenceEqual(x);
        }
    }
}
