using ASSIST_Plus.Library.Steps;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.FillingState
{
    /// <summary>
    /// Ordered filling states with a step-ID index. The list order and the PrevState/NextState
    /// links form a chain, and each state reads its start volume from its predecessor.
    /// </summary>
    public class FillingStateList : ICollection<FillingState>
    {
        /// <summary>
        /// Initializes an new <see cref="FillingStateList"/>
        /// </summary>
        public FillingStateList()
        {
            _fillingStateByGuid = new Dictionary<Guid, FillingState>();
            _fillingStateList = new List<FillingState>();
        }

        /// <summary>
        /// Returns the <see cref="FillingState"/> for the given <paramref name="id"/>
        /// </summary>
        /// <param name="id">Step <see cref="Guid"/> to fetch the <see cref="FillingState"/> for</param>
        public FillingState this[Guid id]
        {
            get
            {
                try
                {
                    // A missing step returns null instead of throwing.
                    return _fillingStateByGuid[id];
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Size of the stored <see cref="FillingState"/>'s.
        /// </summary>
        public int Count => _fillingStateList.Count;

        /// <summary>
        /// Always <see langword="false"/>; the list is not read-only.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        ///  Adds a new <see cref="FillingState"/> to the current list.
        /// </summary>
        /// <param name="item"><see cref="FillingState"/> to add</param>
        public void Add(FillingState item)
        {
            // One state per step. Duplicates throw before anything is linked.
            if (_fillingStateByGuid.ContainsKey(item.StepID))
                throw new Exception("DEV-Info: Füllzustand für diesen Schritt wurde bereits hinzugefügt.");

            FillingState last = _fillingStateList.LastOrDefault();
            AddAfter(item, last);
        }

        /// <summary>
        /// Adds a new <see cref="FillingState"/> <paramref name="item"/> to the current list after the
        /// other <see cref="FillingState"/> of the given <paramref name="step"/>.
        /// </summary>
        /// <param name="item">New <see cref="FillingState"/></param>
        /// <param name="step"><see cref="Step"/> to place the <paramref name="item"/> after</param>
        public void AddAfter(FillingState item, Step step)
        {
            // Falls back to appending when the given step has no state in this list.
            if (_fillingStateByGuid.TryGetValue(step.ID, out FillingState item2)) // Get the Filling State of the given step
            {
                AddAfter(item, item2);
                return;
            }
            Add(item); // Add new Filling State
        }

        /// <summary>
        /// Adds a new <see cref="FillingState"/> <paramref name="item"/> to the current list after the given <paramref name="prevItem"/>.
        /// </summary>
        /// <param name="item">New <see cref="FillingState"/></param>
        /// <param name="prevItem"><see cref="FillingState"/> to place the <paramref name="item"/> after</param>
        public void AddAfter(FillingState item, FillingState prevItem)
        {
            if (_fillingStateByGuid.ContainsKey(item.StepID))
                throw new Exception("DEV-Info: Füllzustand für diesen Schritt wurde bereits hinzugefügt.");

            // An unknown or null prevItem gives -1, and the item is appended at the end.
            int index = _fillingStateList.IndexOf(prevItem);

            item.PrevState = prevItem;
            if (prevItem != null)
            {
                if (prevItem.NextState != null)
                {
                    // The old successor now follows the new item.
                    item.NextState = prevItem.NextState;
                    item.NextState.PrevState = item;
                }
                prevItem.NextState = item;
            }

            if (index >= 0 && index + 1 < _fillingStateList.Count)
            {
                _fillingStateList.Insert(index + 1, item);
            }
            else
            {
                _fillingStateList.Add(item);
            }
            _fillingStateByGuid.Add(item.StepID, item);
        }

        /// <summary>
        /// Adds a new <see cref="FillingState"/> <paramref name="item"/> to the current list before the
        /// other <see cref="FillingState"/> of the given <paramref name="step"/>.
        /// </summary>
        /// <param name="item">New <see cref="FillingState"/></param>
        /// <param name="step"><see cref="Step"/> to place the <paramref name="item"/> before</param>
        public void AddBefore(FillingState item, Step step)
        {
            if (_fillingStateByGuid.TryGetValue(step.ID, out FillingState item2)) // Get the Filling State of the given step
            {
                AddBefore(item, item2);
                return;
            }
            Add(item); // Add new Filling State
        }

        /// <summary>
        /// Adds a new <see cref="FillingState"/> <paramref name="item"/> to the current list before the given <paramref name="nextItem"/>.
        /// </summary>
        /// <param name="item">New <see cref="FillingState"/></param>
        /// <param name="nextItem"><see cref="FillingState"/> to place the <paramref name="item"/> before</param>
        public void AddBefore(FillingState item, FillingState nextItem)
        {
            // Also called with a null nextItem. The item is then appended, with NextState null and
            // PrevState unset.
            if (_fillingStateByGuid.ContainsKey(item.StepID))
                throw new Exception("DEV-Info: Füllzustand für diesen Schritt wurde bereits hinzugefügt.");

            int index = _fillingStateList.IndexOf(nextItem);

            item.NextState = nextItem;
            if (nextItem != null)
            {
                if (nextItem.PrevState != null)
                {
                    // The old predecessor now leads to the new item.
                    item.PrevState = nextItem.PrevState;
                    item.PrevState.NextState = item;
                }
                nextItem.PrevState = item;
            }

            if (index >= 0 && index < _fillingStateList.Count)
            {
                _fillingStateList.Insert(index, item);
            }
            else
            {
                _fillingStateList.Add(item);
            }
            _fillingStateByGuid.Add(item.StepID, item);
        }

        /// <summary>
        /// Removes all filling state informations.
        /// </summary>
        public void Clear()
        {
            _fillingStateList.Clear();
            _fillingStateByGuid.Clear();
        }

        /// <summary>
        /// Checks whether the current list contains the specified<paramref name="item"/>.
        /// </summary>
        /// <param name="item">Item to check for in list</param>
        public bool Contains(FillingState item)
        {
            return _fillingStateList.Contains(item);
        }

        /// <summary>
        /// Copies stored elements to an array.
        /// <para></para>
        /// For further Info take a look at <see cref="List{T}.CopyTo(T[], int)"/>.
        /// </summary>
        /// <param name="array">Array to copy data into</param>
        /// <param name="arrayIndex">The index of the <paramref name="array"/> to copy data to</param>
        public void CopyTo(FillingState[] array, int arrayIndex)
        {
            _fillingStateList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator object to iterate through the stored <see cref="FillingState"/>'s.
        /// </summary>
        public IEnumerator<FillingState> GetEnumerator()
        {
            return _fillingStateList.GetEnumerator();
        }

        /// <summary>
        /// Removes the <see cref="FillingState"/> of the corresponding <paramref name="step"/>.
        /// </summary>
        /// <param name="step">Corresponding <see cref="FillingState"/> to remove</param>
        public bool Remove(Step step)
        {
            // Only removes when the step has a state here. Otherwise it returns false.
            return _fillingStateByGuid.TryGetValue(step.ID, out FillingState item) && Remove(item); // Get Filling State and remove it
        }

        /// <summary>
        /// Removes the specified value from the current <see cref="FillingStateList"/>.
        /// <para></para>
        /// For further Info take a look at <see cref="List{T}.Remove(T)"/>.
        /// </summary>
        /// <returns><see langword="true"/> if value could be removed, otherwise <see langword="false"/></returns>
        public bool Remove(FillingState item)
        {
            int index = _fillingStateList.IndexOf(item); // Get index

            if (index >= 0) // Validate
            {
                // Neighbours are taken from list order, not from the links, and are then joined to
                // each other. The removed item keeps its own links.
                FillingState? prevItem = index > 0 ? _fillingStateList[index - 1] : null;
                FillingState? nextItem = index + 1 < _fillingStateList.Count ? _fillingStateList[index + 1] : null;

                if (prevItem != null)
                {
                    prevItem.NextState = nextItem;
                }
                if (nextItem != null)
                {
                    nextItem.PrevState = prevItem;
                }
            }

            // The index entry is dropped even when the item was not in the list.
            _fillingStateByGuid.Remove(item.StepID);
            return _fillingStateList.Remove(item);
        }

        /// <summary>
        /// Returns an enumerator object to iterate through the stored <see cref="FillingState"/>'s.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _fillingStateList.GetEnumerator();
        }

        private Dictionary<Guid, FillingState> _fillingStateByGuid;
        private List<FillingState> _fillingStateList;
    }
}
