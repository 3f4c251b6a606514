/*
 * Adds stored-procedure parameter details to a Column: the parameter name, an output flag, a range
 * role, a target field, a value-copy marker and an instance classification. Parameters are built
 * either from a Column, which takes "@" plus the alias as the name, or by copying another
 * parameter. CreateValueCopy builds on the copy to make an "_Original" twin. Static helpers map a
 * SQL Server column type name to strings through TypesMapper.
 */
using System;
using System.Xml.Serialization;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.MetaData
{
	[Serializable]
	public class DBParameter : Column
	{
		#region Variables

		public const string TEXT_ORIGINAL = "_Original";
		
		private string _TargetFieldName;
		private RangeRoles _RangeRole;
		private string _ParameterName;
		bool _IsOutput;
		bool _IsValueCopy;
		InstanceClassifications _InstanceClassification;

		#endregion

		#region Properties

		[XmlAttribute]
		public string TargetFieldName
		{
			get { return _TargetFieldName; }
			set { _TargetFieldName = value; }
		}

		[XmlAttribute]
		public RangeRoles RangeRole
		{
			set { _RangeRole = value; }
			get { return _RangeRole; }
		}

		[XmlAttribute]
		public string ParameterName
		{
			get { return _ParameterName; }
			set { _ParameterName = value; }
		}

		[XmlAttribute]
		public bool IsOutput
		{
			get { return _IsOutput; }
			set { _IsOutput = value; }
		}

		[XmlAttribute]
		public bool IsValueCopy
		{
			get { return _IsValueCopy; }
			set { _IsValueCopy = value; }
		}

		[XmlAttribute]
		public InstanceClassifications InstanceClassification
		{
			get { return this._InstanceClassification; }
			set { _InstanceClassification = value; }
		}

		#endregion

		#region Constructors
		public DBParameter() { }

		public DBParameter(string ColumnName, string DataType, int Maxlength,
			string parameterName, bool isOutput, bool isIdentity, bool inPrimaryKey,
			bool isForeignKey, bool isNullable, string aliasColumn, bool isComputed, string description, 
			bool isFullTextIndexed, SimpleSearchabilityTypes simpleSearchability, string tableSchema, string parentTable)
			: base(ColumnName, DataType, Maxlength, isNullable, isIdentity, inPrimaryKey, isForeignKey, aliasColumn, isComputed,
			isFullTextIndexed, simpleSearchability, tableSchema, parentTable)
		{
			_ParameterName = parameterName;
			_IsOutput = isOutput;
			// Every parameter built by this constructor starts as Model; only the copy constructor
			// overrides this.
			_InstanceClassification = InstanceClassifications.Model;
			Description = description;
		}

		public DBParameter(Column column) : this(column.DataSourceName, column.DataType, column.MaxLength, "@" + column.Alias, false, 
			column.IsIdentity, column.InPrimaryKey, column.IsForeignKey, column.IsNullable, column.Alias, column.IsComputed, column.Description, 
			column.IsFullTextIndexed, column.SimpleSearchability, column.TableSchema, column.ParentTable) { }

		/// <summary>
		/// Also copies the classification and value-copy flag. TargetFieldName and RangeRole are
		/// not copied, so copies start with their defaults.
		/// </summary>
		public DBParameter(DBParameter param) : this(param.DataSourceName, param.DataType, param.MaxLength, param.ParameterName,
			param.IsOutput, param.IsIdentity, param.InPrimaryKey, param.IsForeignKey, param.IsNullable, param.Alias, param.IsComputed,
			param.Description, param.IsFullTextIndexed, param.SimpleSearchability, param.TableSchema, param.ParentTable)
		{
			_InstanceClassification = param.InstanceClassification;
			_IsValueCopy = param.IsValueCopy;
		}

		#endregion

		#region Static Methods

		internal static string ConvertDBColumnTypeToSqlDbType(string DBColumnType)
		{
			TypesMapper mapper = new TypesMapper();

			// Each helper builds a new TypesMapper, looks up the index for the SQL Server type
			// name, and reads one string from the mapped entry at that index.
			int index = mapper.GetReference( new SQLServerDBTypes( DBColumnType ) );
			MappedTypes mt = mapper.GetMappedInstances( index );
			
			return mt.SqlDbTypeParameterType;
		}

		internal static string ConvertDBColumnTypeToSQLClientType(string DBColumnType)
		{
			TypesMapper mapper = new TypesMapper();

			int index = mapper.GetReference( new SQLServerDBTypes( DBColumnType ) );
			MappedTypes mt = mapper.GetMappedInstances( index );

			return mt.SQLClientType;
		}

		internal static string ConvertDBColumnTypeToSystemType(string DBColumnType)
		{
			TypesMapper mapper = new TypesMapper();

			int index = mapper.GetReference( new SQLServerDBTypes( DBColumnType ) );
			MappedTypes mt = mapper.GetMappedInstances( index );

			return mt.SystemValueTypes;
		}

		#endregion

		#region Methods

		/// <summary>Gets a trimmed version of the <see cref="ParameterName"/>. The initial '@' character, if present, is always removed.</summary>
		public string ValueCopyName()
		{
			// TrimStart removes every leading '@', so "@@x" gives "x".
			return _ParameterName.TrimStart( '@' );
		}

		public static DBParameter GetDBParameter( Column col )
		{
			return new DBParameter( col );
		}

		public DBParameter CreateValueCopy()
		{
			// The copy keeps the source's type, size, flags and classification, differing only in
			// its suffixed name and IsValueCopy set to true.
			DBParameter param = new DBParameter( this );
			param.ParameterName = ParameterName + TEXT_ORIGINAL;
			param.IsValueCopy = true;
			return param;
		}

		#endregion
	}
}
