/*
 * XML-bound tree of named sections, each holding Info items (key, value, serialized object, text)
 * and optional nested Sections. Both indexers return the first match by name or key, or null when
 * nothing matches. Numbered items are those whose key starts with a digit. NumberedValues returns
 * their values ordered by key.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using AlleNor.Serialization.XML;

namespace AlleNor.Configuration
{
	[Serializable()]
	[XmlInclude(typeof(Sections.Section))]
	public class Sections
	{
		[Serializable()]
		[XmlInclude(typeof(Section.Info))]
		public class Section
		{
			[Serializable()]
			[XmlInclude(typeof(Serialization.XML.Data))]
			public class Info
			{
				[XmlAttribute]
				public string Key;
				[XmlAttribute]
				public string Value;
				[XmlElement()]
				public Serialization.XML.Data SerializedObject;
				[XmlElement()]
				public string Text;
			}
			[XmlAttribute]
			public string Name;
			[XmlElement("SubSections")]
			public Sections SubSections;
			[XmlElement("Info", typeof(Info))]
			public Info[] Items;
			[XmlIgnore]
			public string[] NumberedValues { get { return GetNumberedValues(); } }
			[XmlIgnore]
			public Info[] NumberedList { get { return GetNumberedList(); } }
			/// <summary>
			/// Keeps the Info items whose Key starts with a digit, in document order, and returns
			/// an empty array when Items is null.
			/// </summary>
			private Info[] GetNumberedList()
			{
				ArrayList numbered = new ArrayList(10);
				if (Items != null)
				{
					foreach (Section.Info currentInfo in Items)
					{
						if (currentInfo.Key != null 
							&& currentInfo.Key.Length > 0 
							&& Char.IsDigit(currentInfo.Key[0]))
						{
							numbered.Add(currentInfo);
						}
					}
				}
				Section.Info[] retVal = new Section.Info[numbered.Count];
				numbered.CopyTo(retVal);
				return retVal;
			}
			private string[] GetNumberedValues()
			{
				Section.Info[] numberedItems = GetNumberedList();
				string[] retVal = new string[0];

				if(numberedItems.Length > 0)
				{
					string[] keys = new string[numberedItems.Length];
					retVal = new string[numberedItems.Length];
					int counter = 0;
					foreach(Section.Info nextItem in numberedItems)
					{
						keys[counter] = nextItem.Key;
						retVal[counter] = nextItem.Value;
						counter ++;
					}
					// Sorts values by their keys as strings: keys "1", "10", "2" give values in
					// the order 1, 10, 2, not numeric order.
					Array.Sort(keys, retVal);
				}
				return retVal;
			}
			public Info this[string key]
			{
				get
				{
					Info retVal = null;
					if(Items != null)
					{
						foreach(Info nextItem in Items)
						{
							// Exact, case-sensitive match, and the first match wins.
							if(nextItem.Key == key)
							{
								retVal = nextItem;
								break;
							}
						}
					}
					return retVal;
				}
			}
		}
		public Section this[string key]
		{
			get
			{
				Section retVal = null;
				if(this.Items != null)
				{
					foreach(Section nextSection in this.Items)
					{
						if(nextSection.Name == key)
						{
							retVal = nextSection;
							break;
						}
					}
				}
				return retVal;
			}
		}
		[XmlElement("Section", typeof(Section))] public Section[] Items;
		[XmlAttribute] public string Name;
	}
}
