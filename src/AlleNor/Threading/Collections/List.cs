/*
 * Wraps a standard generic list behind one private lock object: each member that touches the items
 * locks it for that single call, and enumeration copies the items under the lock and then walks
 * the copy without it. Every call locks on its own, so two calls in a row, such as Contains then
 * Add, can see other threads' changes in between.
 */
using System.Collections;
using System.Collections.Generic;

namespace AlleNor.Threading.Collections
{
	/// <summary>
	/// A list whose every operation holds a lock, so threads can add and read concurrently.
	/// Enumeration walks a snapshot taken under the lock.
	/// </summary>
	public class List<T> : IList<T>
	{
		private readonly System.Collections.Generic.List<T> _Items = new System.Collections.Generic.List<T>();
		private readonly object _Sync = new object();

		public T this[int index]
		{
			get { lock (_Sync) { return _Items[index]; } }
			set { lock (_Sync) { _Items[index] = value; } }
		}

		public int Count
		{
			get { lock (_Sync) { return _Items.Count; } }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(T item)
		{
			lock (_Sync) { _Items.Add(item); }
		}

		public void Clear()
		{
			lock (_Sync) { _Items.Clear(); }
		}

		public bool Contains(T item)
		{
			lock (_Sync) { return _Items.Contains(item); }
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			lock (_Sync) { _Items.CopyTo(array, arrayIndex); }
		}

		public int IndexOf(T item)
		{
			lock (_Sync) { return _Items.IndexOf(item); }
		}

		public void Insert(int index, T item)
		{
			lock (_Sync) { _Items.Insert(index, item); }
		}

		public bool Remove(T item)
		{
			lock (_Sync) { return _Items.Remove(item); }
		}

		public void RemoveAt(int index)
		{
			lock (_Sync) { _Items.RemoveAt(index); }
		}

		public IEnumerator<T> GetEnumerator()
		{
			T[] snapshot;
			// ToArray runs under the lock, so a later Add or RemoveAt cannot break a loop in
			// progress; the loop sees the items as they were at this point.
			lock (_Sync) { snapshot = _Items.ToArray(); }
			return ((IEnumerable<T>)snapshot).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
