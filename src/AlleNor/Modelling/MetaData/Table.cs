using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using AlleNor.Data;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
	[Serializable]
	public class Table: Attribute
	{
		private List<Column>	_Columns;
		private	string _Schema;
		private List<DBRelationship>	_ParentRelationships;
		private List<DBRelationship>	_ChildRelationships;
		private List<string> _PrimaryKey;
		private	List<ProcessingRequest> _ProcessingRequests;
		private RefTypeInfo	_ReferenceTypeInfo;
		private string _ParentEntityName;
		private bool _EnableCaching;
		private List<QueryDescriptor> _QueryDescriptors;
		private Boolean _IsPrimaryKeyUpdateable;

		#region Properties

		[XmlAttribute]
		public Boolean IsPrimaryKeyUpdateable
		{
			get	{ return this._IsPrimaryKeyUpdateable; }
			set	{ this._IsPrimaryKeyUpdateable = value;	}
		}

		[XmlAttribute]
		public Boolean EnableCaching
		{
			get	{ return this._EnableCaching; }
			set	{ this._EnableCaching = value;	}
		}

		[XmlAttribute]
		public String ParentEntityName
		{
			get	{ return this._ParentEntityName; }
			set	{ this._ParentEntityName = value;	}
		}

		public RefTypeInfo ReferenceTypeInfo
		{
			get{ return this._ReferenceTypeInfo;	}
			set{ this._ReferenceTypeInfo = value;	}
		}

		[XmlArray, XmlArrayItem(typeof(ProcessingRequest), ElementName = "ProcessingRequest")]
		public List<ProcessingRequest> ProcessingRequests
		{
			get
			{ 
				return _ProcessingRequests; 
			}
			set
			{ 
				_ProcessingRequests = value; 
			}
		}


		[XmlArray, XmlArrayItem(typeof(string), ElementName = "ColumnName")]
		public List<string> PrimaryKey
		{
			get
			{ 
				return _PrimaryKey; 
			}
			set
			{ 
				_PrimaryKey = value; 
			}
		}

	
		[XmlArray("ParentRelationships"), XmlArrayItem(typeof(DBRelationship), ElementName = "Relationship")]
		public List<DBRelationship> ParentRelationships
		{
			get
			{ 
				return _ParentRelationships; 
			}
			set
			{ 
				_ParentRelationships = value; 
			}
		}

		[XmlArray("ChildRelationships"), XmlArrayItem(typeof(DBRelationship), ElementName = "Relationship")]
		public List<DBRelationship> ChildRelationships
		{
			get	{ return _ChildRelationships; }
			set	{ _ChildRelationships = value	; }
		}


		[XmlAttribute()]
		public string Schema
		{
			get
			{ 
				return _Schema; 
			}
			set
			{ 
				_Schema = value; 
			}
		}

		[XmlArray, XmlArrayItem(typeof(Column))]
		public List<Column> Columns
		{
			get
			{ 
				return _Columns; 
			}
			set
			{ 
				_Columns = value; 
			}
		}


		[XmlIgnore]
		public StringBuilder TwoPartName
		{
			get
			{
				// Unquoted schema.name, e.g. "dbo.Orders". A null Schema appends nothing, giving
				// ".Orders".
				return new StringBuilder( 50 ).Append( Schema ).Append( '.' ).Append( Name );
			}
		}


		#endregion

		#region Constructors

		public Table() : base()
		{
			// Creates the column, parent-relationship and primary-key lists so that the loops over
			// them work on a new table. Child relationships, processing requests and query
			// descriptors start as null.
			_Columns			= new List<Column>(50);
			_ParentRelationships	= new List<DBRelationship>(10);
			_PrimaryKey			= new List<string>(5);
		}


		public Table( string name, string schema ) : this()
		{
			Name		= name;
			_Schema		= schema;
		}



		#endregion

		public List<QueryDescriptor> GetQueryDescriptors()
		{
			// The descriptors are parsed once from the QueryInfo processing request and cached. If
			// that value is missing or empty, the result stays null and is looked up again on the
			// next call.
			if ( this._QueryDescriptors == null )
			{
				String strQueryInfo = ProcessingRequest.GetValue( this._ProcessingRequests, ProcessingRequest.Types.QueryInfo );
				if (!String.IsNullOrEmpty( strQueryInfo ) )
					this._QueryDescriptors = QueryDescriptor.DeserializeList( ProcessingRequest.GetValue( this._ProcessingRequests, ProcessingRequest.Types.QueryInfo ) );
			}
		
			return this._QueryDescriptors;
		}

		/// <summary>
		/// Get the table name as [schema].[name]
		/// </summary>
		public  StringBuilder GetQuotedTwoPartName()
		{
			return new StringBuilder( 50 ).Append('[').Append( this.Schema ).Append(']').Append('.').Append( '[' ).Append( this.Name ).Append(']');
		}


		public StringBuilder GetSelectStatement()
		{
			StringBuilder sb			= this.GetColumnList();

			// The column list is built first, and "SELECT " is then inserted in front of it,
			// giving for example "SELECT [A], [B] FROM [dbo].[T]".
			sb.Insert(0, "SELECT " ).Append( " FROM " ).Append( this.GetQuotedTwoPartName() );

			return sb;
		}

		/// <summary>
		/// Get a reference to the first identity column in the column list.
		/// </summary>
		/// <returns>Column object that references the identity, or NULL if no identity column exists.</returns>
		public Column GetIdentityColumn()
		{
			Column column	= null;

			// Only the first column flagged as identity is returned, and null is returned when
			// there are none.
			if ( this._Columns != null )
				foreach ( Column c in this._Columns )
					if ( c.IsIdentity == true )
					{
						column = c;
						break;
					}

			return column;
		}


		/// <summary>
		/// Get the non identity columns.
		/// </summary>
		/// <returns>Collection of non identity columns.</returns>
		public List<Column> GetNonIdentityColumns()
		{
			List<Column> columns;

			Column c	= this.GetIdentityColumn();
			// When there is no identity column, the table's own list is returned rather than a
			// copy, so changes to the result also change Columns.
			if ( c == null )
				columns = this._Columns;
			else
			{
				// Only one identity column is removed, so the capacity is one less than the column
				// count.
				columns	= new List<Column>( this._Columns.Count-1 );
				foreach ( Column col in this._Columns )
					if ( object.ReferenceEquals( col, c ) == false )
						columns.Add( col );
			}
			
			return columns;
		}

		/// <summary>
		/// Find a relationship in the collection of parent relationships based upon the name of the relationship.
		/// </summary>
		/// <param name="relationshipName">Name of the relationship to find.</param>
		/// <returns>DBRelationship object represeting the relationship name or null, if the relationship was not found.</returns>
		public DBRelationship	FindParentRelationship( string relationshipName )
		{
			// Throws when ParentRelationships is null. The default constructor creates this list
			// but not ChildRelationships.
			return this._ParentRelationships.Find( 
				delegate( DBRelationship dbr)
				{
					return dbr.Name == relationshipName;
				});
		}


		/// <summary>
		/// Find a relationship in the collection of child relationships based upon the name of the relationship.
		/// </summary>
		/// <param name="relationshipName">Name of the relationship to find.</param>
		/// <returns>DBRelationship object represeting the relationship name or null, if the relationship was not found.</returns>
		public DBRelationship	FindChildRelationship( string relationshipName )
		{
			if ( this._ChildRelationships == null )
				return null;

			return this._ChildRelationships.Find( 
				delegate( DBRelationship dbr)
				{
					return dbr.Name == relationshipName;
				});
		}

		/// <summary>
		/// Find a relationship in the collection of child/parent relationships based upon the name of the relationship.
		/// </summary>
		/// <param name="relationshipName">Name of the relationship to find.</param>
		/// <returns>DBRelationship object represeting the relationship name or null, if the relationship was not found.</returns>
		public DBRelationship FindRelationship(string relationshipName)
		{
			// Parent relationships are searched first, so if a parent and a child share a name,
			// the parent wins.
			DBRelationship result = this.FindParentRelationship( relationshipName );

			if (result == null)
				result = this.FindChildRelationship( relationshipName );

			return result;
		}


		/// <summary>
		/// concat the column names into a comma-delimited string
		/// </summary>
		public StringBuilder GetColumnList()
		{
			return Table.GetColumnList<Column>( this._Columns );
		}

		public StringBuilder GetTwoPartColumnNameList()
		{
			return Table.GetColumnList<Column>( this._Columns, this.Name );
		}

		/// <summary>
		/// concat the specified column names into a comma-delimited string
		/// </summary>
		public static StringBuilder GetColumnList<T>( List<T> columns ) where T: Column
		{
			return GetColumnList<T>( columns, null );
		}
		
		private static StringBuilder GetColumnList<T>( List<T> columns, String tableName ) where T: Column
		{
			// Starts with room for 500 characters; the builder grows past that when the list is
			// longer.
			const int	BASE_LENGTH = 500;
			
			StringBuilder sb= new StringBuilder( BASE_LENGTH );

			// A null or empty table name gives plain [column] entries, and a non-empty one gives
			// [table].[column] entries.
			bool hasTableName = !String.IsNullOrEmpty( tableName );
			foreach( T tc in columns )
			{
				Column column = (Column)tc;

				if ( hasTableName )
					sb.Append('[').Append( tableName ).Append(']').Append('.');

				// Every entry ends with ", ", so the last two characters are always a trailing
				// delimiter when at least one column was written.
				sb.Append('[').Append( column.DataSourceName ).Append(']').Append(", "); 
			}

			//remove terminal delimiter
			if ( sb.Length > 1 )
				sb.Remove( sb.Length-2, 2 );

			return sb;
		}


		/// <summary>
		/// Gets a List of column names
		/// </summary>
		public List<string> GetColumnNames()
		{
			List<string> columnNames	= null;
			
			if ( this._Columns != null )
			{
				columnNames = new List<string>( this._Columns.Count );
				foreach ( Column c in this._Columns )
					columnNames.Add( c.DataSourceName );
			}
			
			// An empty list is returned instead of null when Columns is null.
			if ( columnNames == null )
				columnNames = new List<string>();
			
			return columnNames;
		}

		/// <summary>
		/// Find a column based on it's column object name
		/// </summary>
		public Column FindColumn( String ColumnName )
		{
			Column rc = null;

			foreach( Column c in this._Columns )
				if ( c.DataSourceName == ColumnName )
				{
					rc	= c;
					break;
				}

			return rc;
		}

		public List<Column>	FindColumns( List<String> ColumnNames )
		{
			List<Column> columns= new List<Column>( ColumnNames.Count );
			// Names that match no column are skipped silently, so the result can be shorter than
			// the input.
			foreach (String s in ColumnNames)
			{
				Column column	= this.FindColumn(s);
				if ( column != null )
					columns.Add( column );
			}

			return columns;
		}

		public List<Column>	GetNonPrimaryKeyColumns()
		{
			//at least one column 
			List<Column> columns	= new List<Column>( this.Columns.Count );

			foreach ( Column column in this.Columns )
			{
				bool found = false;
				// A linear scan of the key names for each column, so the cost is columns × key
				// columns. Columns and PrimaryKey must both be non-null.
				foreach ( String keyColumn in this.PrimaryKey )
				{
					if ( column.DataSourceName == keyColumn )
					{
						found = true;
						break;
					}
				}

				if ( found == false )
					columns.Add( column );
			}

			return columns;
		}


		public List<Column> GetPrimaryKeyColumns()
		{
			//at least one column 
			List<Column> columns	= new List<Column>( this.PrimaryKey.Count );

			// Results follow the order of the primary key, not the order of the columns. Key names
			// with no matching column are dropped.
			foreach ( string keyColumn in this.PrimaryKey )
			{
				Column column = this.FindColumn( keyColumn );
				if ( column != null )
					columns.Add( column );
			}

			return columns;
		}

		/// <summary>
		/// Gets a list of column names from an arbitrary column list
		/// </summary>
		public static List<String> GetColumnNames<T>( List<T> columns ) where T: Column
		{
			if ( columns == null )
				throw new ArgumentNullException("columns");

			List<string> columnNames	= new List<string>( columns.Count );
			foreach( T tc in columns )
			{
				Column c = (Column)tc;
				columnNames.Add( c.DataSourceName );
			}

			return columnNames;
		}


		public static string GetNameFromTwoPartName( string twoPartName, out string schema )
		{
			schema	= null;

			string name;

			// Null or empty input gives an empty name and a null schema.
			if ( String.IsNullOrEmpty(twoPartName) )
				name	= string.Empty;
			else
			{
				string[] nameParts	= twoPartName.Split('.');
				// The last dot-separated part is the name: "dbo.Orders" gives "Orders", and
				// "Orders" alone gives "Orders".
				name				= nameParts[ nameParts.Length-1 ];
				try
				{
					// With no dot the index is -1 and the exception is swallowed, so schema stays
					// null. With three parts, as in "db.dbo.Orders", schema is the middle part
					// "dbo".
					schema				= nameParts[ nameParts.Length-2 ];
				}
				catch { }
			}

			return name;
		}


		/// <summary>
		/// Returns the updateable columns (those columns that are not computed or identites). Is primary can optionally be set,
		/// which will allow the primary key to be returned.
		/// </summary>
		public List<Column> GetUpdateableColumns( Boolean IsPrimaryKeyUpdateable )
		{
			//at least one column 
			List<Column> columns	= new List<Column>( this.Columns.Count );

			foreach ( Column column in this.Columns )
			{
				Boolean bVal = false;
				// When the argument is true, key columns are kept. This argument is separate from
				// the IsPrimaryKeyUpdateable property.
				if ( IsPrimaryKeyUpdateable == false )
					foreach ( String keyColumn in this.PrimaryKey )
					{
						if ( column.DataSourceName == keyColumn )
						{
							bVal	= true;
							break;
						}
					}

				// Computed and identity columns are always excluded, even when key columns are
				// allowed.
				if (bVal == false && column.IsComputed == false && column.IsIdentity == false )
					columns.Add( column );
			}

			return columns;
		}
		
		/// <summary>
		/// Returns the columns that can be inserted: those that are neither computed nor identities.
		/// </summary>
		public List<Column> GetInsertableColumns()
		{
			List<Column> columns = new List<Column>( this.Columns.Count );
			foreach ( Column column in this.Columns )
				if ( column.IsComputed == false && column.IsIdentity == false )
					columns.Add( column );

			return columns;
		}

		/// <summary>
		/// Find the field name (alias) of the column that represents this DataSourceName.
		/// </summary>
		public string GetFieldName( string columnName )
		{
			string fieldName			= null;
			Column column				= this.FindColumn( columnName );
			
			// Returns null both when the column is not found and when its Alias is null.
			if ( column != null )
				fieldName		= column.Alias;
			
			return fieldName;
		}

		/// <summary>
		/// Attempts to find a query descriptor whose name matches the relationship passed in.
		/// </summary>
		internal QueryDescriptor GetMatchingDescriptor( DBRelationship rel )
		{
			QueryDescriptor result		= null;
			// This call fills _QueryDescriptors, so it must come before the loop that reads the
			// field.
			if ( this.GetQueryDescriptors() != null )
				foreach ( QueryDescriptor qd in this._QueryDescriptors )
					if ( rel.IsMatchingName( qd.Name ) )
					{
						result		= qd;
						break;
					}

			return result;

		}
	}
}
