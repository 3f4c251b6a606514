/*
 * Abstract base for Oracle tables and views. It adds column, constraint, foreign-key, dependency
 * and primary-key lists to ObjectName, and each list is serialized as an XML array. OracleTable
 * derives from it, and ExtensionMethods uses its Schema and SchemaObject to name a column's
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using AlleNor.Modelling;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	[Serializable]
	public abstract class OracleTableViewBase : ObjectName
    {
        /// <summary>
        /// All five lists start null and neither constructor creates them, so code that reads them
        /// must allow for null.
        /// </summary>
        private List<OracleColumn> _Columns = null;
        [XmlArray(),XmlArrayItem(typeof(OracleColumn))]
        public List<OracleColumn> Columns
        {
            get
            {
                return this._Columns;
            }
            set
            {
                this._Columns = value;
            }
        }

		private List<OracleConstraint> _Constraints = null;
		[XmlArray()]
		[XmlArrayItem(typeof(OracleConstraint))]
		public List<OracleConstraint> Constraints
		{
			get
			{
				return this._Constraints;
			}
			set
			{
				this._Constraints = value;
			}
		}

		private List<OracleForeignKey> _ForeignKeys = null;
		[XmlArray(), XmlArrayItem(typeof(OracleForeignKey))]
        public List<OracleForeignKey> ForeignKeys
		{
			get
			{
				return this._ForeignKeys;
			}
			set
			{
				this._ForeignKeys = value;
			}
		}

        private List<OracleDependency> _Dependencies = null;
        [XmlArray()]
        [XmlArrayItem(typeof(OracleDependency))]
        public List<OracleDependency> Dependencies
        {
            get
            {
                return this._Dependencies;
            }
            set
            {
                this._Dependencies = value;
            }
        }

		/// <summary>
		/// Each key string is written as an element named PrimaryKeys inside the PrimaryKeys array.
		/// </summary>
		private List<string> _PrimaryKeys;
		[XmlArray()]
		[XmlArrayItem(typeof(string), ElementName="PrimaryKeys")]
		public List<string> PrimaryKeys
		{
			get
			{
				return this._PrimaryKeys;
			}
			set
			{
				this._PrimaryKeys = value;
			}
		}

		public OracleTableViewBase(): base()
		{

		}

		public OracleTableViewBase(string name, string schema): base(name, schema)
		{

		} 
	}
}
