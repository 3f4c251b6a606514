using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// A column of a table, view, result set or table type. The column name is the base Name, which
	/// DataSourceName aliases.
	/// </summary>
	[Serializable]
	public class DataColumn : AlleNor.Modelling.Attribute
	{
		/// <summary>
		/// Decides whether a column takes part, e.g. in GetFullNames.
		/// </summary>
		public delegate bool ColumnFilterDelegate(DataColumn column);

		#region Variables

		string _Alias;
		string _DataType;
		int _MaxLength;
		bool _IsNullable;
		bool _IsIdentity;
		bool _InPrimaryKey;
		bool _IsForeignKey;
		bool _IsComputed;
		bool _IsFullTextIndexed;
		SimpleSearchabilityTypes _SimpleSearchability;
		string _TableSchema;
		string _ParentTable;
		DBUserDefinedType _DBUserDefinedTypeInfo;
		string _Precision;
		string _Scale;
		bool _IsVersionMarker;
		string _InsteadOfInsert;
		string _InsteadOfSelect;
		string _InsteadOfUpdate;
		int _Ordinal = -1;
		string _TypeNomenclature;
		bool _IsNameField;
		bool _IsIDField;
		Nullable<bool> _InsertDisabled;
		Nullable<bool> _UpdateDisabled;
		List<ProcessingRequest> _ProcessingRequests;

		#endregion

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

		/// <summary>
		/// Shares storage with Name, so setting either one changes both; only Name is written to XML.
		/// </summary>
		[XmlIgnore]
		public string DataSourceName
		{
			get { return Name; }
			set { Name = value; }
		}

		[XmlAttribute]
		public string Alias
		{
			get { return _Alias; }
			set { _Alias = value; }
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

		[XmlAttribute]
		public int MaxLength
		{
			get { return _MaxLength; }
			set { _MaxLength = value; }
		}

		[XmlAttribute]
		public bool IsIdentity
		{
			get { return _IsIdentity; }
			set { _IsIdentity = value; }
		}

		/// <summary>
		/// The user-defined type of the column, when its data type is one.
		/// </summary>
		[XmlElement("UDT")]
		public DBUserDefinedType DBUserDefinedTypeInfo
		{
			get { return _DBUserDefinedTypeInfo; }
			set { _DBUserDefinedTypeInfo = value; }
		}

		[XmlAttribute]
		public string Precision
		{
			get { return _Precision; }
			set { _Precision = value; }
		}

		[XmlAttribute]
		public string Scale
		{
			get { return _Scale; }
			set { _Scale = value; }
		}

		/// <summary>
		/// True for a row-version (timestamp) column.
		/// </summary>
		[XmlAttribute]
		public bool IsVersionMarker
		{
			get { return _IsVersionMarker; }
			set { _IsVersionMarker = value; }
		}

		/// <summary>
		/// If set, insert statements use this expression instead of the column's value.
		/// </summary>
		[XmlAttribute("IofI")]
		public string InsteadOfInsert
		{
			get { return _InsteadOfInsert; }
			set { _InsteadOfInsert = value; }
		}

		[XmlAttribute("IofS")]
		public string InsteadOfSelect
		{
			get { return _InsteadOfSelect; }
			set { _InsteadOfSelect = value; }
		}

		[XmlAttribute("IofU")]
		public string InsteadOfUpdate
		{
			get { return _InsteadOfUpdate; }
			set { _InsteadOfUpdate = value; }
		}

		/// <summary>
		/// Position of the column in a result set; -1 when the column is not read by position.
		/// </summary>
		[XmlAttribute]
		public int Ordinal
		{
			get { return _Ordinal; }
			set { _Ordinal = value; }
		}

		/// <summary>
		/// Names the type list DataType is taken from, e.g. "CommonDbTypeEnum".
		/// </summary>
		[XmlAttribute]
		public string TypeNomenclature
		{
			get { return _TypeNomenclature; }
			set { _TypeNomenclature = value; }
		}

		[XmlAttribute]
		public bool IsNameField
		{
			get { return _IsNameField; }
			set { _IsNameField = value; }
		}

		[XmlAttribute]
		public bool IsIDField
		{
			get { return _IsIDField; }
			set { _IsIDField = value; }
		}

		/// <summary>
		/// Null until a PersistentStorage request or the owning table sets it; true is the inverse
		/// of the "insertable" flag.
		/// </summary>
		[XmlElement("IDed")]
		public Nullable<bool> InsertDisabled
		{
			get { return _InsertDisabled; }
			set { _InsertDisabled = value; }
		}

		[XmlElement("UDed")]
		public Nullable<bool> UpdateDisabled
		{
			get { return _UpdateDisabled; }
			set { _UpdateDisabled = value; }
		}

		[XmlArray]
		[XmlArrayItem("ProcessingRequest", typeof(ProcessingRequest))]
		public List<ProcessingRequest> ProcessingRequests
		{
			get { return _ProcessingRequests; }
			set { _ProcessingRequests = value; }
		}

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
		public bool IsBinary
		{
			get { return String.Equals("binary", _DataType, StringComparison.OrdinalIgnoreCase); }
		}

		[XmlIgnore]
		public bool IsText
		{
			get { return String.Equals("text", _DataType, StringComparison.OrdinalIgnoreCase); }
		}

		[XmlIgnore]
		public bool IsNText
		{
			get { return String.Equals("ntext", _DataType, StringComparison.OrdinalIgnoreCase); }
		}

		[XmlIgnore]
		public bool IsXml
		{
			get { return String.Equals("xml", _DataType, StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// MaxLength -1 marks a (max) column, which is unsortable like image, text, ntext,
		/// varbinary and xml columns.
		/// </summary>
		[XmlIgnore]
		public bool IsSortable
		{
			get { return !IsImage && !IsNText && !IsText && !IsVarbinary && !IsXml && MaxLength != -1; }
		}

		/// <summary>
		/// Whether values of the column can be compared with plain equality: not a large-object,
		/// binary, xml or (max) column.
		/// </summary>
		[XmlIgnore]
		public bool IsEquateable
		{
			get { return IsSortable && !IsBinary; }
		}

		#endregion

		#region Constructors

		public DataColumn() { }

		public DataColumn(string dataSourceName, string dataType, int maxLength, bool isNullable, bool isIdentity,
			bool inPrimaryKey, bool isForeignKey, string alias, bool isComputed, bool isFullTextIndexed,
			SimpleSearchabilityTypes simpleSearchability, string tableSchema, string parentTable,
			DBUserDefinedType udtInfo, string precision, string scale, bool isVersionMarker)
		{
			// Alias is mandatory because parameter names are built from it.
			if (String.IsNullOrEmpty(alias))
				throw new ArgumentException("The alias for the column must be set", nameof(alias));

			this.DataSourceName = dataSourceName;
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
			this._DBUserDefinedTypeInfo = udtInfo;
			this._Precision = precision;
			this._Scale = scale;
			this._IsVersionMarker = isVersionMarker;
		}

		/// <summary>
		/// Shallow copy: the user-defined type info is shared with the source column.
		/// </summary>
		public DataColumn(DataColumn col)
			: base(col)
		{
			this._Alias = col._Alias;
			this._DataType = col._DataType;
			this._MaxLength = col._MaxLength;
			this._IsNullable = col._IsNullable;
			this._IsIdentity = col._IsIdentity;
			this._InPrimaryKey = col._InPrimaryKey;
			this._IsForeignKey = col._IsForeignKey;
			this._IsComputed = col._IsComputed;
			this._IsFullTextIndexed = col._IsFullTextIndexed;
			this._SimpleSearchability = col._SimpleSearchability;
			this._TableSchema = col._TableSchema;
			this._ParentTable = col._ParentTable;
			this._DBUserDefinedTypeInfo = col._DBUserDefinedTypeInfo;
			this._Precision = col._Precision;
			this._Scale = col._Scale;
			this._IsVersionMarker = col._IsVersionMarker;
			this._InsteadOfInsert = col._InsteadOfInsert;
			this._InsteadOfSelect = col._InsteadOfSelect;
			this._InsteadOfUpdate = col._InsteadOfUpdate;
			this._Ordinal = col._Ordinal;
			this._TypeNomenclature = col._TypeNomenclature;
			this._IsNameField = col._IsNameField;
			this._IsIDField = col._IsIDField;
			this._InsertDisabled = col._InsertDisabled;
			this._UpdateDisabled = col._UpdateDisabled;
			this._ProcessingRequests = col._ProcessingRequests;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the column's processing-request values into its properties: name and id field
		/// markers, instead-of expressions and the insert/update flags of PersistentStorage
		/// ("insertable|updateable|deleteable"); an unparsable flag leaves that flag unchanged.
		/// </summary>
		public void EnrichColumnWithProcessingRequests(ActivityMessages<string> activityMessages)
		{
			if (_ProcessingRequests == null)
				return;

			string ia;
			string us;
			string ds;
			bool flag;

			foreach (ProcessingRequest pr in _ProcessingRequests)
			{
				switch (pr.Type)
				{
					case ProcessingRequest.Types.IsNameField:
						_IsNameField = true;
						break;
					case ProcessingRequest.Types.IsIDField:
						_IsIDField = true;
						break;
					case ProcessingRequest.Types.InsteadOfInsert:
						_InsteadOfInsert = pr.Value;
						break;
					case ProcessingRequest.Types.InsteadOfSelect:
						_InsteadOfSelect = pr.Value;
						break;
					case ProcessingRequest.Types.InsteadOfUpdate:
						_InsteadOfUpdate = pr.Value;
						break;
					case ProcessingRequest.Types.PersistentStorage:
						if (ProcessingRequest.GetPersistentStorageProcessingRequest(pr.Value, activityMessages, out ia, out us, out ds))
						{
							if (bool.TryParse(ia, out flag))
								_InsertDisabled = !flag;
							if (bool.TryParse(us, out flag))
								_UpdateDisabled = !flag;
						}
						break;
				}
			}
		}

		/// <summary>
		/// The instead-of expression for the statement kind (Insert, Query, Update), or null when
		/// none is set.
		/// </summary>
		public string GetInsteadOfValue(DBStatementClassifications statementClassification)
		{
			switch (statementClassification)
			{
				case DBStatementClassifications.Insert:
					return _InsteadOfInsert;
				case DBStatementClassifications.Query:
					return _InsteadOfSelect;
				case DBStatementClassifications.Update:
					return _InsteadOfUpdate;
				default:
					return null;
			}
		}

		/// <summary>
		/// The quoted name of the column with 1 ([Col]), 2 ([Table].[Col]) or 3
		/// ([Schema].[Table].[Col]) parts; any other part count gives 2.
		/// </summary>
		public static string GetFullName(DataColumn column, byte partCount, char quoteOpen, char quoteClose)
		{
			var sb = new StringBuilder(50);
			switch (partCount)
			{
				case 1:
					break;
				case 3:
					sb.Append(quoteOpen).Append(column.TableSchema).Append(quoteClose).Append('.');
					sb.Append(quoteOpen).Append(column.ParentTable).Append(quoteClose).Append('.');
					break;
				default:
					sb.Append(quoteOpen).Append(column.ParentTable).Append(quoteClose).Append('.');
					break;
			}
			return sb.Append(quoteOpen).Append(column.Name).Append(quoteClose).ToString();
		}

		public static List<string> GetFullNames<T>(IEnumerable<T> columns, byte partCount, char quoteOpen, char quoteClose)
			where T : DataColumn
		{
			var names = new List<string>();
			foreach (T column in columns)
			{
				names.Add(GetFullName(column, partCount, quoteOpen, quoteClose));
			}
			return names;
		}

		/// <summary>
		/// The full names of the columns that includeFilter accepts (all when null) and excludeFilter
		/// does not (none when null), at most maxCount of them (no limit below 1).
		/// </summary>
		public static List<string> GetFullNames(IEnumerable<DataColumn> columns, byte partCount,
			ColumnFilterDelegate includeFilter, ColumnFilterDelegate excludeFilter, int maxCount, char quoteOpen, char quoteClose)
		{
			var names = new List<string>();
			foreach (DataColumn column in columns)
			{
				if (maxCount > 0 && names.Count == maxCount)
					break;
				if (includeFilter != null && !includeFilter(column))
					continue;
				if (excludeFilter != null && excludeFilter(column))
					continue;
				names.Add(GetFullName(column, partCount, quoteOpen, quoteClose));
			}
			return names;
		}

		/// <summary>
		/// Quotes every separator-delimited part of each name that is not quoted yet, e.g. "T.Id"
		/// gives "[T].[Id]".
		/// </summary>
		public static List<string> QuoteColumnName(List<string> columnNames, char quoteOpen, char quoteClose, char separator)
		{
			var quoted = new List<string>(columnNames.Count);
			foreach (string columnName in columnNames)
			{
				string[] parts = columnName.Split(separator);
				for (int i = 0; i < parts.Length; i++)
				{
					if (parts[i].Length < 2 || parts[i][0] != quoteOpen || parts[i][parts[i].Length - 1] != quoteClose)
						parts[i] = quoteOpen + parts[i] + quoteClose;
				}
				quoted.Add(string.Join(separator.ToString(), parts));
			}
			return quoted;
		}

		#endregion
	}
}
