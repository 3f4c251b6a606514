using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.Modelling;

namespace AlleNor.Collections
{
	/// <summary>
	/// A named group of items that also records a type (or consumer) name in the inherited
	/// UserDefinedType. Written as
	/// &lt;ItemSet Name=".." UserDefinedType=".."&gt;&lt;Items&gt;...&lt;/Items&gt;&lt;/ItemSet&gt;.
	/// </summary>
	[XmlRoot("ItemSet")]
	public class NamedGroup<T> : Group<T>
	{
		/// <summary>Leaves Items null, as the base does; XmlSerializer uses it.</summary>
		public NamedGroup()
		{
		}

		public NamedGroup(string name)
			: base(name)
		{
		}

		public NamedGroup(string name, int capacity)
			: base(name, capacity)
		{
		}

		public NamedGroup(string name, IEnumerable<T> list)
			: base(name)
		{
			Items.AddRange(list);
		}
	}
}
