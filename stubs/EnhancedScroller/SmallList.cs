// Stand-in for EnhancedScroller's SmallList<T> (namespace EnhancedUI): a growable list with an
// indexer, used for the scroller's data and size tables.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        private readonly List<T> items = new List<T>();

        public T this[int i]
        {
            get { return items[i]; }
            set { items[i] = value; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(T item) { items.Add(item); }
        public void Clear() { items.Clear(); }
        public bool Contains(T item) { return items.Contains(item); }
        public void Remove(T item) { items.Remove(item); }

        public T RemoveStart()
        {
            if (items.Count == 0) return default(T);
            T item = items[0];
            items.RemoveAt(0);
            return item;
        }
    }
}
