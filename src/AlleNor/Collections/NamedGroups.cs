using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.Collections
{
	/// <summary>
	/// A list of named groups. XmlSerializer writes it as a plain collection, so Name (used only to
	/// name the file it is stored in) is not written.
	/// </summary>
	public class NamedGroups<T> : List<NamedGroup<T>>
	{
		private string _Name;

		public NamedGroups()
		{
		}

		public NamedGroups(int capacity)
			: base(capacity)
		{
		}

		[XmlIgnore]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>The groups themselves.</summary>
		[XmlIgnore]
		public List<NamedGroup<T>> Items
		{
			get { return this; }
		}

		public void AddGroup(NamedGroup<T> group)
		{
			Add(group);
		}

		/// <summary>The first group with the name (ordinal), or null.</summary>
		public NamedGroup<T> GetGroup(string name)
		{
			return Find(p => string.Equals(p.Name, name, StringComparison.Ordinal));
		}

		/// <summary>The group with the name, added empty when there is none yet.</summary>
		public NamedGroup<T> CreateGroup(string name)
		{
			NamedGroup<T> group = GetGroup(name);
			if (group == null)
			{
				group = new NamedGroup<T>(name);
				Add(group);
			}
			return group;
		}
	}
}
