using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A named value serialized as XML attributes; the base for columns and parameters, which reuse
	/// Name as their data source name.
	/// </summary>
	[Serializable]
	public class Attribute : ITextSource
	{
		#region Variables

		string _Name;
		string _Id;
		string _Description;
		string _Value;
		string _UserDefinedType;

		#endregion

		#region Properties

		[XmlAttribute]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		[XmlAttribute]
		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		[XmlAttribute]
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		[XmlAttribute]
		public string Id
		{
			get { return _Id; }
			set { _Id = value; }
		}

		/// <summary>
		/// Free-form type marker, e.g. a type name or "InstanceBasedCopy_87B_".
		/// </summary>
		[XmlAttribute]
		public string UserDefinedType
		{
			get { return _UserDefinedType; }
			set { _UserDefinedType = value; }
		}

		#endregion

		#region Constructors

		public Attribute() { }

		public Attribute(string name, string value)
		{
			_Name = name;
			_Value = value;
		}

		public Attribute(WellKnownAttributes wka, string value)
			: this(wka.ToString(), value)
		{
		}

		public Attribute(Attribute atr)
		{
			_Name = atr._Name;
			_Value = atr._Value;
			_Description = atr._Description;
			_Id = atr._Id;
			_UserDefinedType = atr._UserDefinedType;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the Id string; here the Id is the Name.
		/// </summary>
		public virtual void SetId()
		{
			_Id = _Name;
		}

		/// <summary>
		/// Adds to target the items of source whose Name is not yet in target.
		/// </summary>
		public static void AddUniqueAttributes<T>(List<T> target, IEnumerable<T> source) where T : Attribute
		{
			foreach (T item in source)
			{
				if (!target.Exists(t => t.Name == item.Name))
					target.Add(item);
			}
		}

		/// <summary>
		/// Returns the attributes whose Name is not among others; those whose Name is go to
		/// duplicates. The lists passed in are not changed.
		/// </summary>
		public static List<T> GetUniqueAttributes<T>(List<T> attributes, IEnumerable<T> others, out List<T> duplicates) where T : Attribute
		{
			var names = new HashSet<string>();
			foreach (T other in others)
				names.Add(other.Name);

			var unique = new List<T>(attributes.Count);
			duplicates = new List<T>();
			foreach (T item in attributes)
			{
				if (names.Contains(item.Name))
					duplicates.Add(item);
				else
					unique.Add(item);
			}
			return unique;
		}

		/// <summary>
		/// Reads the properties named by the map's keys and returns their values keyed by the map's values;
		/// properties that do not exist or are null are left out.
		/// </summary>
		public Dictionary<string, string> GetAsKeysValues(Dictionary<string, string> propertyToMetadataMap)
		{
			var result = new Dictionary<string, string>(propertyToMetadataMap.Count);
			foreach (KeyValuePair<string, string> pair in propertyToMetadataMap)
			{
				var property = GetType().GetProperty(pair.Key);
				object value = property == null ? null : property.GetValue(this, null);
				if (value != null)
					result[pair.Value] = value.ToString();
			}
			return result;
		}

		#endregion

		#region ITextSource Members

		public virtual string GetText()
		{
			// Text output falls back to ToString, so unless a subclass overrides this, the written
			// text is the type name rather than the name or value.
			return ToString();
		}

		/// <summary>
		/// Writes exactly what GetText returns; a null output is rejected before anything is
		/// written.
		/// </summary>
		public virtual void WriteText(TextWriter output)
		{
			if (output == null)
				throw new ArgumentNullException(nameof(output));

			output.Write(GetText());
		}

		#endregion
	}

	public static class AttributeExtensions
	{
		public static void AddUniqueAttributes<T>(this List<T> target, IEnumerable<T> source) where T : Attribute
		{
			Attribute.AddUniqueAttributes(target, source);
		}
	}
}
