/*
 * Represents a stored procedure as an ObjectName, adding its source text and its parameter list,
 * both serialized to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using AlleNor.Modelling;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	[Serializable]
	public class OracleStoredProcedure : ObjectName
	{
		private string _Text;
		[XmlAttribute()]
		public string Text
		{
			get
			{
				return this._Text;
			}
			set
			{
				this._Text = value;
			}
		}

		/// <summary>
		/// Null until assigned. StoredProcedureInfoCollection dereferences it for every procedure
		/// it keeps, so it must be set by then.
		/// </summary>
		private List<OracleProcedureParameter> _Parameters;
		[XmlArray()]
		[XmlArrayItem(typeof(OracleProcedureParameter), ElementName = "OracleProcedureParameter")]
		public List<OracleProcedureParameter> Parameters
		{
			get
			{
				return this._Parameters;
			}
			set
			{
				this._Parameters = value;
			}
		}

		public OracleStoredProcedure() : base()
		{
		}

		/// <summary>
		/// Marks the object as a procedure by storing the PROCEDURE name from KnownObjectTypes; the
		/// parameterless constructor leaves ObjectType as the base sets it.
		/// </summary>
		public OracleStoredProcedure(string name, string schema) : base(name, schema)
		{
			this.ObjectType = ObjectName.KnownObjectTypes.PROCEDURE.ToString();
		}
	}
}
