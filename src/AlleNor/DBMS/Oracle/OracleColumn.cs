using System;
using System.Xml.Serialization;


namespace AlleNor.DBMS.Oracle
{
	/// <summary>
	/// Represents an Oracle Database column.
	/// </summary>
	[Serializable]
	public class OracleColumn
	{
		/// <summary>
		/// Serializable, so binary serialization stores these private fields by name; renaming one
		/// breaks reading data written earlier. _IsIdentity gets no constructor assignment and
		/// starts at the CLR default of false.
		/// </summary>
		private string _Alias;
		private string _ColumnName;
		private string _DataType;
		private int _MaxLength;
		private bool _IsNullable;
		private bool _IsIdentity;
		private bool _IsPrimaryKey;
		private bool _IsForeignKey;
		private bool _IsOracleUserDefined;
		private string _OracleUserDefinedName;
		private bool _IsComputed;
		private bool _IsFullTextIndexed;
		private bool _IsNameField;
		private bool _IsIdField;
		private string _TableSchema;
		private string _ParentTable;


		/// <summary>
		/// Gets or sets an alias for the OracleColumn instance.
		/// </summary>
		/// <value>The alias.</value>
		[XmlAttribute]
		public string Alias
		{
			// Every public property here carries XmlAttribute, so the property name is the
			// attribute name in serialized XML. Renaming a property changes that format, and only
			// simple values fit.
			get
			{
				return this._Alias;
			}
			set
			{
				this._Alias = value;
			}
		}

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleColumn"/> class.
		/// </summary>
		public OracleColumn()
		{
			// String fields start as String.Empty rather than null, so XmlSerializer writes each
			// one as an empty attribute instead of leaving it out. Callers can use string methods
			// without a null check until a setter stores null.
			this._Alias = String.Empty;
			this._ColumnName = String.Empty;
			this._DataType = String.Empty;
			this._MaxLength = 0;
			this._IsNullable = false;
			this._IsNullable = false;
			this._IsPrimaryKey = false;
			this._IsForeignKey = false;
			this._IsOracleUserDefined = false;
			this._OracleUserDefinedName = String.Empty;
			this._IsComputed = false;
			this._IsFullTextIndexed = false;
			this._IsNameField = false;
			this._IsIdField = false;
			this._TableSchema = String.Empty;
			this._ParentTable = String.Empty;
		}

		#endregion
		/// <summary>
		/// Gets or sets the parent table.
		/// </summary>
		/// <value>The parent table.</value>
		[XmlAttribute]
		public string ParentTable
		{
			get
			{
				return this._ParentTable;
			}
			set
			{
				this._ParentTable = value;
			}
		}

		/// <summary>
		/// Gets or sets the table schema.
		/// </summary>
		/// <value>The table schema.</value>
		[XmlAttribute]
		public string TableSchema
		{
			get
			{
				return this._TableSchema;
			}
			set
			{
				this._TableSchema = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is id field.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is id field; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsIdField
		{
			get
			{
				return this._IsIdField;
			}
			set
			{
				this._IsIdField = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is name field.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is name field; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsNameField
		{
			get
			{
				return this._IsNameField;
			}
			set
			{
				this._IsNameField = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is full text indexed.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is full text indexed; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsFullTextIndexed
		{
			get
			{
				return this._IsFullTextIndexed;
			}
			set
			{
				this._IsFullTextIndexed = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is computed.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is computed; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsComputed
		{
			get
			{
				return this._IsComputed;
			}
			set
			{
				this._IsComputed = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the SQL user defined.
		/// </summary>
		/// <value>The name of the SQL user defined.</value>
		[XmlAttribute]
		public string OracleUserDefinedName
		{
			// This name is not tied to IsOracleUserDefined; neither setter keeps the two
			// consistent.
			get
			{
				return this._OracleUserDefinedName;
			}
			set
			{
				this._OracleUserDefinedName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is SQL user defined.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is SQL user defined; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsOracleUserDefined
		{
			get
			{
				return this._IsOracleUserDefined;
			}
			set
			{
				this._IsOracleUserDefined = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the column.
		/// </summary>
		/// <value>The name of the column.</value>
		[XmlAttribute]
		public string ColumnName
		{
			get
			{
				return this._ColumnName;
			}
			set
			{
				this._ColumnName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is primary key.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is primary key; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsPrimaryKey
		{
			get
			{
				return this._IsPrimaryKey;
			}
			set
			{
				this._IsPrimaryKey = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is foreign key.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is foreign key; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsForeignKey
		{
			get
			{
				return this._IsForeignKey;
			}
			set
			{
				this._IsForeignKey = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is nullable.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is nullable; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool IsNullable
		{
			get
			{
				return this._IsNullable;
			}
			set
			{
				this._IsNullable = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the data.
		/// </summary>
		/// <value>The type of the data.</value>
		[XmlAttribute]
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
		/// Gets or sets the length of the max.
		/// </summary>
		/// <value>The length of the max.</value>
		[XmlAttribute]
		public int MaxLength
		{
			get
			{
				return this._MaxLength;
			}
			// Stored as given, with no range check, so zero or negative values pass through.
			set
			{
				this._MaxLength = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is id.
		/// </summary>
		/// <value><c>true</c> if this instance is id; otherwise, <c>false</c>.</value>
		[XmlAttribute]
		public bool IsIdentity
		{
			get
			{
				return this._IsIdentity;
			}
			set
			{
				this._IsIdentity = value;
			}
		}
	}
}
