/*
 * Serializable description of one Oracle stored-procedure parameter: its name, owning procedure
 * and schema, position, data type, direction, default, length and type name, each written as an
 * XML attribute. The explicit operator turns it into the generic DBParameter, and
 * StoredProcedureInfoCollection applies that operator to every parameter of each procedure it
 * keeps.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using AlleNor.Modelling;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	[Serializable]
	public class OracleProcedureParameter
	{
        #region Private Members
        private string _ParameterName = null;
		[XmlAttribute()]
		public string ParameterName
		{
			get
			{
				return this._ParameterName;
			}
			set
			{
				this._ParameterName = value;
			}
		}

		private string _ProcedureName = null;
		[XmlAttribute()]
		public string ProcedureName
		{
			get
			{
				return this._ProcedureName;
			}
			set
			{
				this._ProcedureName = value;
			}
		}

		private string _Schema = null;
		[XmlAttribute()]
		public string Schema
		{
			get
			{
				return this._Schema;
			}
			set
			{
				this._Schema = value;
			}
		}

		private int _Position = 0;
		[XmlAttribute()]
		public int Position
		{
			get
			{
				return this._Position;
			}
			set
			{
				this._Position = value;
			}
		}

		private string _DataType = null;
		[XmlAttribute()]
		public string DataType
		{
			get
			{
				return this._DataType;
			}
			set
			{
				this._DataType = value;
			}
		}

		/// <summary>
		/// The default direction is IN, both here and in the constructor.
		/// </summary>
		private OracleParameterDirection _Direction = OracleParameterDirection.IN;
		[XmlAttribute()]
		public OracleParameterDirection Direction
		{
			get
			{
				return this._Direction;
			}
			set
			{
				this._Direction = value;
			}
		}

		private string _DefaultValue = null;
        [XmlAttribute()]
        public string DefaultValue
		{
			get
			{
				return this._DefaultValue;
			}
			set
			{
				this._DefaultValue = value;
			}
		}

		private int _DataLength = 0;
		[XmlAttribute()]
		public int DataLength
		{
			get
			{
				return this._DataLength;
			}
			set
			{
				this._DataLength = value;
			}
		}

        #region Advance Types
        private string _TypeName = null;
        [XmlAttribute()]
        public string TypeName
        {
            get
            {
                return this._TypeName;
            }
            set
            {
                this._TypeName = value;
            }
        }


        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Replaces the null field defaults with empty strings for the text fields, so a new
        /// instance reads "" rather than null. Schema is not set here and stays null.
        /// </summary>
        public OracleProcedureParameter()
		{
			this._ProcedureName = "";
			this._ParameterName = "";
			this._Position = 0;
			this._DataType = "";
			this._Direction = OracleParameterDirection.IN;
			this._DefaultValue = "";
			this._TypeName = "";
			this._DataLength = 0;
        }
        #endregion

        #region Operators
        /// <summary>
        /// ParameterName is copied into DataSourceName, Name and ParameterName; DataType goes into
        /// both DataType and UserDefinedType; DataLength goes into MaxLength and DefaultValue into
        /// Value, with ":" as the prefix. Position, Direction, ProcedureName and TypeName are not
        /// carried over. For ParameterName "P_ID", DataType "number" and DataLength 22, the result
        /// has Name "P_ID", MaxLength 22 and prefix ":". A null op throws NullReferenceException.
        /// </summary>
        public static explicit operator DBParameter(OracleProcedureParameter op)
        {
            DBParameter p = new DBParameter();
            p.DataSourceName = op.ParameterName;
            p.DataType = op.DataType;
            p.MaxLength = op.DataLength;
            p.Name = op.ParameterName;
            p.ParameterName = op.ParameterName;
            p.ParameterPrefix = ":";
            p.TableSchema = op.Schema;
            p.Value = op.DefaultValue;
            p.UserDefinedType = op.DataType;
            return p;
        }
        #endregion
    }
}
