/*
 * An observable collection used as a stack whose last element is the top. Push and Pop raise the
 * usual collection-change events.
 */
using System.Collections.ObjectModel;

namespace ASSIST_Plus.Utility
{
    public class ObservableStack<T> : ObservableCollection<T>
    {


        public void Push(T item)
        {
            base.Add(item);
        }

        public T Pop()
        {
            // When the stack is empty, the index is -1 and the indexer throws; Peek does the same.
            T item = this[Count - 1];
            RemoveAt(Count-1);
            return item;
        }

        public T Peek()
        {
            return this[Count - 1];
        }
    }
}
