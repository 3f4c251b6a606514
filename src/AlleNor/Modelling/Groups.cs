using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A list of named groups of T; CreateGroup returns the group of a name, adding it when missing.
	/// </summary>
	public class Groups<T>
	{
		private List<Group<T>> _Items;

		public Groups()
		{
			_Items = new List<Group<T>>();
		}

		public Groups(int capacity)
		{
			_Items = new List<Group<T>>(capacity);
		}

		[XmlArray]
		public List<Group<T>> Items
		{
			get { return _Items; }
			set { _Items = value; }
		}

		[XmlIgnore]
		public int Count
		{
			get { return _Items.Count; }
		}

		public Group<T> this[int index]
		{
			get { return _Items[index]; }
		}

		public Group<T> CreateGroup(string groupName)
		{
			Group<T> group = _Items.Find(g => g.Name == groupName);
			if (group == null)
			{
				group = new Group<T>(groupName);
				_Items.Add(group);
			}
			return group;
		}
	}
}
