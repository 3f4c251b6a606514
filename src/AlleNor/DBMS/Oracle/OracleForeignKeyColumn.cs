using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
	/// <summary>
	/// One column pair of a foreign key: the child column and the parent column it references.
	/// </summary>
	[Serializable]
	public class OracleForeignKeyColumn
	{
		#region Private Memebers

		//Summary:
		//     The name of the key column.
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
		//     The name of the referenced (parent) column.
		//Value:
		//     A string value that identifies the name of the referenced (parent)
		//     column.
		private string _ReferencedColumn;
		[XmlAttribute()]
		public string ReferencedColumn
		{
			get
			{
				return this._ReferencedColumn;
			}
			set
			{
				this._ReferencedColumn = value;
			}
		}
		#endregion

		#region Constructors
		public OracleForeignKeyColumn()
		{
		}
		#endregion
	}
}
