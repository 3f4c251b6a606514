using System;
using System.Xml.Serialization;
using AlleNor.Modelling;

namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// One argument of an Operation: a registry key (TypeCode LookUpKey), an object kept as XML in
	/// Data (TypeCode Object), or a literal in Value of the type TypeCode names (for an Enum,
	/// DataType holds the enum's assembly qualified name).
	/// </summary>
	[Serializable]
	public class Param
	{
		#region fields
		private MetaType.TypeCodes _TypeCode;
		private string _Value;
		private string _DataType;
		private AlleNor.Serialization.XML.Data _Data;
		#endregion

		#region properties
		[XmlAttribute]
		public MetaType.TypeCodes TypeCode { get { return _TypeCode; } set { _TypeCode=value; } }

		[XmlAttribute]
		public string Value { get { return _Value; } set { _Value=value; } }

		[XmlAttribute]
		public string DataType { get { return _DataType; } set { _DataType=value; } }

		public AlleNor.Serialization.XML.Data Data { get { return _Data; } set { _Data=value; } }
		#endregion

		#region ctor
		/// <summary>
		/// needed for serialization
		/// </summary>
		public Param()
		{
		}

		public Param(MetaType.TypeCodes typeCode, string value, string dataType)
		{
			_TypeCode=typeCode;
			_Value=value;
			_DataType=dataType;
		}
		#endregion
	}
}
