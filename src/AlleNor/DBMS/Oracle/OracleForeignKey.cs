using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
	/// <summary>
	/// A foreign key with its table, the parent it references and its column pairs.
	/// </summary>
	[Serializable]
	public class OracleForeignKey
	{
		#region Private Memebers

		//Summary:
		//     The name of the primary or foreign key.
		private string _Name;
		[XmlAttribute()]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		//Summary:
		//     The name of the table that contains this key's primary or foreign key
		//     column or columns.
		//Value:
		//     A string value that identifies the name of the table that contains this
		//     key's primary or foreign key column or columns.
		private string _Table;
		[XmlAttribute()]
		public string Table
		{
			get
			{
				return this._Table;
			}
			set
			{
				this._Table = value;
			}
		}

		//Summary:
		//     The ordinal position of this key in list of related keys.
		//Value:
		//     A signed 32-bit integer that identifies the ordinal number of this primary
		//     or foreign key in its list of related keys.
		private int _ID;
		[XmlAttribute()]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				this._ID = value;
			}
        }

        private string _Schema;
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

        /// <summary>
        /// Unlike the other fields, ReferencedTable and ReferencedTableSchema carry no
        /// XmlAttribute, so XmlSerializer writes them as child elements.
        /// </summary>
        private string _ReferencedTable;
        public string ReferencedTable
        {
            get
            {
                return this._ReferencedTable;
            }
            set
            {
                this._ReferencedTable = value;
            }
        }

        private string _ReferencedTableSchema;
        public string ReferencedTableSchema
        {
            get
            {
                return this._ReferencedTableSchema;
            }
            set
            {
                this._ReferencedTableSchema = value;
            }
        }
		//Summary:
		//     The name of the referenced (parent) primary key.
		//Value:
		//     A string value that identifies the name of the referenced (parent)
		//     primary key.
		private string _ReferencedKey;
		[XmlAttribute()]
		public string ReferencedKey
		{
			get
			{
				return this._ReferencedKey;
			}
			set
			{
				this._ReferencedKey = value;
			}
		}
		#endregion

		#region Columns
		/// <summary>
		/// Null until assigned; callers must check before iterating.
		/// </summary>
		private List<OracleForeignKeyColumn> _Columns;
		[XmlArray(), XmlArrayItem(typeof(OracleForeignKeyColumn))]
		public List<OracleForeignKeyColumn> Columns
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
		#endregion

		#region Constructors
		public OracleForeignKey()
		{
		}
		#endregion
	}
}
