/*
 * Describes one database column: its data type, length, nullability, key flags, owning table and
 * schema, and its XML form. Column inherits from Attribute and stores its data source name in
 * Attribute.Name. Flags such as IsImage and IsSortable are computed from DataType and MaxLength
 * and are not serialized. GetFullNames turns a set of columns into bracketed SQL-style names.
 * GetDescriptors builds a summary descriptor the first time it is called and caches it in the
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// The public properties marked XmlAttribute are written as attributes, and ProcessingRequests
	/// is written as a nested array; properties marked XmlIgnore are always recomputed from stored
	/// fields.
	/// </summary>
	[Serializable]
	public class Column : Attribute
	{
		#region Variables

		string _Alias;
		string _DataType;
		int _MaxLength;
		bool _IsNullable;
		bool _IsIdentity;

		#endregion

		bool _InPrimaryKey;
		bool _IsForeignKey;
		/// <summary>
		/// Stays null until it is assigned, either through the property or by the copy constructor,
		/// which shares the source list.
		/// </summary>
		List<ProcessingRequest> _ProcessingRequest;
		bool _IsSQLUserDefined;
		string _SQLUserDefinedName;
		bool _IsComputed;
		/// <summary>
		/// Cache for GetDescriptors; once filled it is never rebuilt, so later flag changes do not
		/// show up in it.
		/// </summary>
		List<MetaDataDescriptor> _Comment;
		bool _IsFullTextIndexed;
		SimpleSearchabilityTypes	_SimpleSearchability;
		bool _IsNameField;
		bool _IsIDField;
		string _TableSchema;
		string _ParentTable;

		#region Properties
		[XmlAttribute]
		public string ParentTable
		{
			get { return _ParentTable; }
			set { _ParentTable = value; }
		}

		[XmlAttribute]
		public string TableSchema
		{
			get { return _TableSchema; }
			set { _TableSchema = value; }
		}

		[XmlAttribute]
		public bool IsIDField
		{
			get { return _IsIDField; }
			set { _IsIDField = value; }
		}

		[XmlAttribute]
		public bool IsNameField
		{
			get { return _IsNameField; }
			set { _IsNameField = value; }
		}
		
		[XmlAttribute]
		public SimpleSearchabilityTypes SimpleSearchability
		{
			get { return _SimpleSearchability; }
			set { _SimpleSearchability = value; }
		}

		[XmlAttribute]
		public bool IsFullTextIndexed
		{
			get { return _IsFullTextIndexed; }
			set { _IsFullTextIndexed = value; }
		}

		[XmlAttribute]
		public bool IsComputed
		{
			get { return _IsComputed; }
			set { _IsComputed = value; }
		}

		[XmlAttribute]
		public String DataSourceName
		{
			// Shares storage with Name, so setting either one changes both.
			get { return Name; }
			set { Name = value; }
		}

		[XmlAttribute]
		public String SQLUserDefinedName
		{
			get { return _SQLUserDefinedName; }
			set { _SQLUserDefinedName = value; }
		}

		[XmlAttribute]
		public bool IsSQLUserDefined
		{
			get { return _IsSQLUserDefined; }
			set { _IsSQLUserDefined = value; }
		}

		[XmlAttribute]
		public string Alias 
		{ 
			get { return _Alias; } 
			set { _Alias = value; } 
		}

		[XmlArray()]
		[XmlArrayItem("ProcessingRequest", typeof(ProcessingRequest))]
		public List<ProcessingRequest> ProcessingRequests
		{
			get { return _ProcessingRequest; }
			set { _ProcessingRequest = value; }
		}

		[XmlAttribute]
		public bool InPrimaryKey 
		{
			get { return _InPrimaryKey; }
			set { _InPrimaryKey = value; }
		}
		
		[XmlAttribute]
		public bool IsForeignKey 
		{
			get { return _IsForeignKey; }
			set { _IsForeignKey = value; }
		}
		
		[XmlAttribute]
		public bool IsNullable 
		{
			get { return _IsNullable; }
			set { _IsNullable = value; }
		}
		
		[XmlAttribute]
		public string DataType 
		{
			get { return _DataType; }
			set { _DataType = value; }
		}
		
		/// <summary>
		/// The value is stored as given with no range check; IsSortable is the only shown code that
		/// reads the -1 case.
		/// </summary>
		[XmlAttribute]
		public int MaxLength 
		{
			get { return _MaxLength; }
			set 
			{ 
				_MaxLength = value; 
			}
		}
		
		[XmlAttribute]
		public bool IsIdentity 
		{
			get { return _IsIdentity; }
			set 
			{ 
				_IsIdentity = value; 
			}
		}
		
		/// <summary>
		/// The comparison ignores case, and a null DataType gives false rather than throwing.
		/// </summary>
		[XmlIgnore]
		public bool IsImage
		{
			get { return String.Equals("image", _DataType, StringComparison.OrdinalIgnoreCase); }
		}
		
		[XmlIgnore]
		public bool IsVarbinary
		{
			get { return String.Equals("varbinary", _DataType, StringComparison.OrdinalIgnoreCase); }
		}

        [XmlIgnore]
		public bool IsText
		{
			get	{ return String.Equals("text", _DataType, StringComparison.OrdinalIgnoreCase);	}
		}

		[XmlIgnore]
		public bool IsNText
		{
			// The comparison ignores case, so "ntext" and "NTEXT" match as well.
			get	{ return String.Equals("Ntext", _DataType, StringComparison.OrdinalIgnoreCase);	}
		}

		[XmlIgnore]
		public bool IsXml
		{
			// Compare returning zero gives the same result as the Equals calls used by the sibling
			// checks.
			get { return String.Compare("xml", _DataType, StringComparison.OrdinalIgnoreCase) == 0; }
		}

		/// <summary>
		/// Example: DataType "nvarchar" with MaxLength -1 gives false, while "int" with MaxLength 4
		/// gives true; a null DataType passes every type check.
		/// </summary>
		[XmlIgnore]
		public bool IsSortable
		{
			// MaxLength -1 marks a (max) column, which is treated as unsortable just like image,
			// text, ntext, varbinary and xml types.
			get { return !IsImage && !IsNText && !IsText && !IsVarbinary && !IsXml && MaxLength != -1; }
				
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Used by XML deserialization; it skips the alias check, so Alias can remain null.
		/// </summary>
		public Column() { }
		
		public Column(string name, string dataType, int maxLength, bool isNullable, bool isIdentity,
			bool inPrimaryKey, bool isForeignKey, string alias, bool isComputed, bool isFullTextIndexed,
			SimpleSearchabilityTypes simpleSearchability, string tableSchema, string parentTable)
		{
			// Alias is mandatory here because parameter names are built from it as "@" + Alias.
			if (String.IsNullOrEmpty(alias))
				throw new ArgumentException("The alias for the column must be set", nameof(alias));

			// Sets Attribute.Name; Id, Value and Description stay null, and IsNameField, IsIDField
			// and IsSQLUserDefined stay false.
			this.DataSourceName = name;
			this._DataType = dataType;
			this._MaxLength = maxLength;
			this._IsNullable = isNullable;
			this._IsIdentity = isIdentity;
			this._InPrimaryKey = inPrimaryKey;
			this._IsForeignKey = isForeignKey;
			this._Alias = alias;
			this._IsComputed = isComputed;
			this._IsFullTextIndexed = isFullTextIndexed;
			this._SimpleSearchability = simpleSearchability;
			this._TableSchema = tableSchema;
			this._ParentTable = parentTable;
		}

		/// <summary>
		/// Shallow copy: the ProcessingRequest list and the descriptor list are shared with the
		/// source column, not cloned. Alias is also copied, so the copy keeps the same parameter
		/// naming.
		/// </summary>
		public Column( Column col )
		{
			// A null col throws NullReferenceException; Value and UserDefinedType are not among
			// the copied fields, so they start null.
			this._Alias = col._Alias;
			this._Comment = col._Comment;
			this._DataType = col._DataType;
			this._InPrimaryKey = col._InPrimaryKey;
			this._IsComputed = col._IsComputed;
			this._IsForeignKey = col._IsForeignKey;
			this._IsIdentity = col._IsIdentity;
			this._IsNullable = col._IsNullable;
			this._IsSQLUserDefined = col._IsSQLUserDefined;
			this._MaxLength = col._MaxLength;
			this._ProcessingRequest = col._ProcessingRequest;
			this._SQLUserDefinedName = col._SQLUserDefinedName;
			this.Name = col.Name;
			this.Description = col.Description;
			this.Id = col.Id;
			this._IsFullTextIndexed = col.IsFullTextIndexed;
			this._SimpleSearchability = col.SimpleSearchability;
			this._TableSchema = col.TableSchema;
			this._ParentTable = col.ParentTable;
			this._IsNameField = col._IsNameField;
			this._IsIDField = col._IsIDField;
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Builds bracketed names with 1, 2 or 3 parts. Any partCount outside 1..3 falls back to 2,
		/// so 0 gives "[Table].[Col]". Names are not escaped, so a "]" inside a name is copied
		/// as-is.
		/// </summary>
		public static List<string> GetFullNames<T>( IEnumerable<T> columns, byte partCount )
			where T : Column
		{
			ExceptionGateway.CheckIsNull( columns, nameof(columns) );
			byte namePartCount = partCount;

			// partCount is a byte, so "less than 1" can only mean 0.
			if( partCount < 1 || partCount > 3 )
				namePartCount = 2;	//default

			StringBuilder sb = new StringBuilder( 50 );
			List<string> names = new List<string>( 20 );
			Column col;

			// Output order follows input order, and an empty sequence gives an empty list.
			foreach( var column  in columns )
			{
				col = column;

				switch( namePartCount )
				{
					case 1:
						// Example: Name "Id" gives "[Id]".
						names.Add( sb.Append( '[' ).Append( col.Name ).Append( ']' ).ToString() );
						break;
					case 2:
						// Example: ParentTable "Orders" and Name "Id" give "[Orders].[Id]"; a null
						// ParentTable appends nothing and gives "[].[Id]".
						names.Add( sb.Append( '[' ).Append( col.ParentTable ).Append( "].[" ).Append( col.Name ).Append( ']' ).ToString() );
						break;
					case 3:
						// Example: TableSchema "dbo", ParentTable "Orders" and Name "Id" give
						// "[dbo].[Orders].[Id]".
						names.Add( sb.Append( '[' ).Append( col.TableSchema ).Append( "].[" ).Append( col.ParentTable ).Append( "].[" ).Append( col.Name ).Append( ']' ).ToString() );
						break;
				}

				// The builder is reused across iterations and must be emptied here, otherwise each
				// name would carry all earlier names before it.
				sb.Remove( 0, sb.Length );
			}

			return names;
		}

		#endregion

		/// <summary>Gets the descriptors that describe this column.</summary>
		public IList<MetaDataDescriptor> GetDescriptors()
		{
			// The build runs only on the first call; a column copied after this point shares the
			// same list with its source.
			if(_Comment == null)
			{
				_Comment = new List<MetaDataDescriptor>(1);
				// Passed to the summary element empty, because nothing here adds to it.
				List<string> refs = new List<string>(1);
				List<string> details = new List<string>(5);

				if(IsIdentity) {
					// string.Format is called with no arguments, so the resource text passes
					// through unchanged as long as it has no placeholders.
					details.Add( string.Format( Comments.AlleNor_Modelling_MetaData_Column_IsIdentity ) );
				}

				if(IsNullable)	{
					details.Add( string.Format( Comments.AlleNor_Modelling_MetaData_Column_IsNullable ) );
				}

				if(IsComputed) {
					details.Add( string.Format( Comments.AlleNor_Modelling_MetaData_Column_IsComputed ) );
				}

				if(IsXml)
				{
					details.Add( string.Format( Comments.AlleNor_Modelling_MetaData_Column_IsXml ) );
				}

				// Only the Description goes into the summary; the collected details list is not
				// passed on.
				_Comment.Add(new CommentSummaryElement(Description, null, refs));
			}
			
			// The cached list itself is returned, so a caller that changes it changes this
			// column's descriptors, and those of any copy that shares the list.
			return _Comment;
		}
	}
}
