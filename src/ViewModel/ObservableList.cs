/*
 * Wraps a private List<T> behind IList<T> and raises one Changed event after each mutating call,
 * so listeners can refresh without tracking which element changed. Reads pass straight through,
 * while Insert, RemoveAt, the indexer setter, Add, Clear and Remove forward to the inner list and
 * then notify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Quest.PowerGUI.ViewModel
{
    internal class ObservableList<T> : IList<T>
    {
        private IList<T> _Internal = new List<T>();

        public event EventHandler Changed;

        /// <summary>
        /// The event carries no detail, so handlers must re-read the list; with no subscribers
        /// nothing is raised.
        /// </summary>
        private void RaiseEvent()
        {

            if (Changed != null)
                Changed(this, EventArgs.Empty);

        }

        public int IndexOf(T item)
        {
            return _Internal.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _Internal.Insert(index, item);
            // Raised after the insert, so handlers see the new contents; an out-of-range index
            // throws first and no event fires.
            RaiseEvent();
        }

        public void RemoveAt(int index)
        {
            _Internal.RemoveAt(index);
            RaiseEvent();
        }

        public T this[int index]
        {
            get
            {
                return _Internal[index];
            }

            set
            {
                _Internal[index] = value;
                RaiseEvent();
            }
        }

        public void Add(T item)
        {
            _Internal.Add(item);
            RaiseEvent();
        }

        public void Clear()
        {
            _Internal.Clear();
            RaiseEvent();
        }

        public bool Contains(T item)
        {
            return _Internal.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _Internal.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _Internal.Count; }
        }

        public bool IsReadOnly
        {
            get { return _Internal.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            // Changed fires even when the item was absent and result is false.
            bool result = _Internal.Remove(item);
            RaiseEvent();
            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator comes from the inner List<T>, so changing the list while enumerating
            // invalidates it.
            return _Internal.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Internal.GetEnumerator();
        }




    }
}
