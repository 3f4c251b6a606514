/*
 * Describes a pair of matching columns, one local and one related, together with a field name for
 * each; all four are serialized as XML attributes.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// A pair of respective columns.
	/// </summary>
	[Serializable]
	public class ColumnPair : Attribute
	{
		private string _Field;
		private string _RelatedField;
		
		[XmlAttribute]
		public string RelatedField
		{
			get{return _RelatedField;}
			set{_RelatedField = value;}
		}

		[XmlAttribute]
		public string Field
		{
			get{return _Field;}
			set{_Field = value;}
		}

		/// <summary>
		/// ColumnName aliases the inherited Name, and RelatedColumnName aliases the inherited
		/// Value. The four-argument constructor's first two arguments therefore land in these two
		/// properties.
		/// </summary>
		[XmlAttribute]
		public string ColumnName
		{
			get{return Name;}
			set{Name = value;}
		}

		[XmlAttribute]
		public string RelatedColumnName
		{
			get{return Value;}
			set{Value = value;}
		}

		/// <summary>
		/// The master constructor for the <see cref="ColumnPair"/> class.
		/// </summary>
		public ColumnPair()
		{
		}

		public ColumnPair(string columnName, string relatedColumnName, string field, string relatedField) 
			: base(columnName, relatedColumnName)
		{
			_Field = field;
			_RelatedField = relatedField;
		}

		/// <summary>
		/// Wraps the name in square brackets, so OrderId becomes [OrderId]. Each call returns a new
		/// builder.
		/// </summary>
		public StringBuilder GetQuotedRelatedColumnName()
		{
			return new StringBuilder(25).Append('[').Append(RelatedColumnName).Append(']');
		}

		public StringBuilder GetQuotedColumnName()
		{
			return new StringBuilder(25).Append('[').Append(ColumnName).Append(']');
		}
	}
}
