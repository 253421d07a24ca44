/*
 * Defines change notification for collections: the kind of change, event args carrying the added
 * or removed items, and the event interface that CollectionView listens to. ObservableList
 * overrides Collection<T>'s protected hooks, so Add, Insert, Remove, RemoveAt, indexer set and
 * Clear each raise one event after the change is applied. ObservableDictionary wraps a private
 * Dictionary and raises only on Add and on a Remove that finds its key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Gravity.DataBinding
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Reset,
    }

    /// <summary>
    /// What changed in a collection: the items added (NewItems) or removed (OldItems).
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Either list may be null: Add fills only NewItems, Remove only OldItems, and Reset
        /// neither.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems = null, IList oldItems = null)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }

        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public IList OldItems { get; private set; }
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    /// <summary>
    /// A list that tells its views when items are added, removed, replaced or cleared.
    /// </summary>
    public class ObservableList<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Collection&lt;T&gt;.Add and Insert both route here, and the event follows the insertion,
        /// so handlers already see the new item in the list.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new T[] { item }));
        }

        protected override void RemoveItem(int index)
        {
            // Read before the removal, because afterwards the index points at the following item.
            var old = this[index];
            base.RemoveItem(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, new T[] { old }));
        }

        protected override void SetItem(int index, T item)
        {
            // Captured first so the Replace event can report both items, each in a one-element
            // array.
            var old = this[index];
            base.SetItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new T[] { item }, new T[] { old }));
        }

        protected override void ClearItems()
        {
            // Reset reports no items, so a handler must re-read the whole list; clearing an
            // already empty list still raises it.
            base.ClearItems();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            // With no subscribers the change happens silently.
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }
    }

    /// <summary>
    /// A dictionary that tells its views when entries are added or removed; the changed items are
    /// KeyValuePair&lt;TKey, TValue&gt;.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
    {
        /// <summary>
        /// Private, so Add and Remove are the only ways to change the contents, and both announce
        /// the change.
        /// </summary>
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return items.Count; }
        }

        public TValue this[TKey key]
        {
            // Read-only: a missing key throws KeyNotFoundException, and a value can change only by
            // Remove followed by Add.
            get { return items[key]; }
        }

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on a duplicate key before Raise runs, so a failed add raises
            // no event.
            items.Add(key, value);
            Raise(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            TValue value;
            // A missing key returns false with no event.
            if (!items.TryGetValue(key, out value))
            {
                return false;
            }
            items.Remove(key);
            Raise(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value));
            return true;
        }

        public bool ContainsKey(TKey key)
        {
            return items.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return items.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Packs the pair into a one-element object array. For example, Add("a", 3) puts
        /// KeyValuePair("a", 3) in NewItems, while removing "a" puts it in OldItems and leaves
        /// NewItems null.
        /// </summary>
        private void Raise(NotifyCollectionChangedAction action, KeyValuePair<TKey, TValue> pair)
        {
            if (CollectionChanged == null)
            {
                return;
            }
            var changed = new object[] { pair };
            CollectionChanged(this, action == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(action, changed)
                : new NotifyCollectionChangedEventArgs(action, null, changed));
        }
    }
}
