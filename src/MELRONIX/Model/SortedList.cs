using System;
using System.Collections.Generic;

namespace MELRONIX.Model
{
    /// <summary>
    /// A list kept in the order of TComparer, so Top is the first item and Bottom the last. Items
    /// that compare equal keep the order they were added in.
    /// </summary>
    public class SortedList<T, TComparer> where TComparer : IComparer<T>, new()
    {
        private List<T> list = new List<T>();
        private TComparer comparer = new TComparer();

        public List<T> List
        {
            get { return list; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public T Top
        {
            get { return list[0]; }
        }

        public T Bottom
        {
            get { return list[list.Count - 1]; }
        }

        /// <summary>
        /// First index whose item does not sort before item (or, with after, whose item sorts
        /// after it).
        /// </summary>
        private int Bound(T item, bool after)
        {
            int low = 0, high = list.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                int c = comparer.Compare(list[middle], item);
                if (c < 0 || (after && c == 0))
                    low = middle + 1;
                else
                    high = middle;
            }
            return low;
        }

        public void Add(T item)
        {
            list.Insert(Bound(item, true), item);
        }

        /// <summary>
        /// Appends without ordering; Sort must follow.
        /// </summary>
        public void AddRaw(T item)
        {
            list.Add(item);
        }

        /// <summary>
        /// Looks for the item only among those that compare equal to it, so the item must still
        /// sort as it did when it was added.
        /// </summary>
        public void Remove(T item)
        {
            for (int i = Bound(item, false); i < list.Count && comparer.Compare(list[i], item) == 0; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    list.RemoveAt(i);
                    return;
                }
            }
        }

        public void Remove(Predicate<T> match)
        {
            list.RemoveAll(match);
        }

        public int FindIndex(Predicate<T> match)
        {
            return list.FindIndex(match);
        }

        public void Sort()
        {
            list.Sort(comparer);
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
