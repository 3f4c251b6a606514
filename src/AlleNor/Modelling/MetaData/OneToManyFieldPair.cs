/*
 * Pairs a one-side field name with a many-side field name, keeping them in the inherited Name and
 * Value and exposing both as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
	public class OneToManyFieldPair : Attribute
	{
		[XmlAttribute]
		public string OneFieldName { get { return Name; } set { Name = value; } }
		[XmlAttribute]
		public string ManyFieldName { get { return Value; } set { Value = value; } }

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances before it sets
		/// the properties.
		/// </summary>
		public OneToManyFieldPair() { }
		public OneToManyFieldPair(string oneFieldName, string manyFieldName) : base(oneFieldName, manyFieldName) { }
	}
}
