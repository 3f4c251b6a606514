using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A named group whose items are kept in a collection of type TList.
	/// </summary>
	[Serializable]
	public class Group<TList, T> : Attribute
		where TList : ICollection<T>, new()
	{
		private TList _Items;

		public Group()
		{
			_Items = new TList();
		}

		public Group(string groupName)
			: this()
		{
			base.Name = groupName;
		}

		/// <summary>
		/// The capacity is only a hint; TList is created through its parameterless constructor.
		/// </summary>
		public Group(string groupName, int capacity)
			: this(groupName)
		{
		}

		public Group(string groupName, IEnumerable<T> list)
			: this(groupName)
		{
			foreach (T item in list)
				_Items.Add(item);
		}

		[XmlArray]
		public virtual TList Items
		{
			get { return _Items; }
			set { _Items = value; }
		}

		/// <summary>
		/// Adds to the underlying collection directly, so overriding Items does not affect it.
		/// </summary>
		public virtual void Add(T item)
		{
			_Items.Add(item);
		}

		public bool Contains(T item)
		{
			return _Items.Contains(item);
		}
	}
}
