// Stands in for SMO's catalog objects (Microsoft.SqlServer.Management.Smo): server, database, tables,
// views, procedures, columns, keys, user types and extended properties, as read by CatalogLoader.
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
	public abstract class SqlSmoObject
	{
		internal SqlSmoObject Parent;

		public Urn Urn
		{
			get { return new Urn((Parent == null ? "" : Parent.Urn + "/") + UrnSegment); }
		}

		internal abstract string UrnSegment { get; }
	}

	public abstract class NamedSmoObject : SqlSmoObject
	{
		public string Name { get; internal set; }

		internal override string UrnSegment
		{
			get { return GetType().Name + "[@Name='" + Urn.Escape(Name) + "']"; }
		}
	}

	public interface IExtendedProperties
	{
		ExtendedPropertyCollection ExtendedProperties { get; }
	}

	public abstract class ScriptNameObjectBase : NamedSmoObject, IExtendedProperties
	{
		public ExtendedPropertyCollection ExtendedProperties { get; } = new ExtendedPropertyCollection();
	}

	public abstract class ScriptSchemaObjectBase : ScriptNameObjectBase
	{
		public string Schema { get; internal set; }

		public bool IsSystemObject { get; internal set; }

		internal override string UrnSegment
		{
			get { return GetType().Name + "[@Name='" + Urn.Escape(Name) + "' and @Schema='" + Urn.Escape(Schema) + "']"; }
		}
	}

	public sealed class Server : SqlSmoObject
	{
		readonly ServerConnection _Connection;
		DatabaseCollection _Databases;

		public Server(ServerConnection serverConnection)
		{
			_Connection = serverConnection;
		}

		/// <summary>The databases of the description; the connection must have been opened.</summary>
		public DatabaseCollection Databases
		{
			get { return _Databases ?? (_Databases = CatalogLoader.ReadDatabases(this, _Connection.Catalog)); }
		}

		/// <summary>A loading hint in SMO; the stand-in holds the whole description already.</summary>
		public void SetDefaultInitFields(Type typeObject, params string[] fields)
		{
		}

		internal override string UrnSegment
		{
			get { return "Server[@Name='" + Urn.Escape(_Connection.TrueName) + "']"; }
		}
	}

	public sealed class Database : NamedSmoObject
	{
		public TableCollection Tables { get; } = new TableCollection();
		public ViewCollection Views { get; } = new ViewCollection();
		public StoredProcedureCollection StoredProcedures { get; } = new StoredProcedureCollection();
		public UserDefinedDataTypeCollection UserDefinedDataTypes { get; } = new UserDefinedDataTypeCollection();
		public UserDefinedTableTypeCollection UserDefinedTableTypes { get; } = new UserDefinedTableTypeCollection();
		public UserDefinedTypeCollection UserDefinedTypes { get; } = new UserDefinedTypeCollection();

		/// <summary>The Urns each object of the database depends on, by the object's Urn.</summary>
		internal readonly Dictionary<string, List<string>> Dependencies = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>A loading hint in SMO; the stand-in holds the whole description already.</summary>
		public void PrefetchObjects(Type objectType, ScriptingOptions scriptingOptions)
		{
		}
	}

	/// <summary>Options SMO takes for scripting and prefetching; the stand-in only carries them.</summary>
	public class ScriptingOptions
	{
		public bool DriAll { get; set; }
		public bool ExtendedProperties { get; set; }
		public bool WithDependencies { get; set; }
		public bool AllowSystemObjects { get; set; }
		public bool NoIdentities { get; set; }
		public bool Statistics { get; set; }
	}

	public abstract class TableViewTableTypeBase : ScriptSchemaObjectBase
	{
		public ColumnCollection Columns { get; } = new ColumnCollection();

		public SmoCollectionBase Indexes { get; } = new SmoCollectionBase();
	}

	public abstract class TableViewBase : TableViewTableTypeBase
	{
	}

	public sealed class Table : TableViewBase
	{
		public SmoCollectionBase ForeignKeys { get; } = new SmoCollectionBase();
	}

	public sealed class View : TableViewBase
	{
	}

	public sealed class StoredProcedure : ScriptSchemaObjectBase
	{
		public StoredProcedureParameterCollection Parameters { get; } = new StoredProcedureParameterCollection();

		public string TextBody { get; internal set; }
	}

	public sealed class StoredProcedureParameter : ScriptNameObjectBase
	{
		public DataType DataType { get; internal set; }

		public bool IsOutputParameter { get; internal set; }
	}

	public sealed class Column : ScriptNameObjectBase
	{
		public DataType DataType { get; internal set; }
		public bool Nullable { get; internal set; }
		public bool Identity { get; internal set; }
		public bool Computed { get; internal set; }
		public bool IsFullTextIndexed { get; internal set; }

		/// <summary>Whether the column is in its table's primary key.</summary>
		public bool InPrimaryKey
		{
			get
			{
				foreach (Index index in ((TableViewTableTypeBase)Parent).Indexes)
					if (index.IndexKeyType == IndexKeyType.DriPrimaryKey && index.IndexedColumns.Get(Name) != null)
						return true;
				return false;
			}
		}

		/// <summary>Whether the column is in one of its table's foreign keys.</summary>
		public bool IsForeignKey
		{
			get
			{
				Table table = Parent as Table;
				if (table != null)
					foreach (ForeignKey key in table.ForeignKeys)
						if (key.Columns.Get(Name) != null)
							return true;
				return false;
			}
		}
	}

	public enum IndexKeyType
	{
		None,
		DriPrimaryKey,
		DriUniqueKey
	}

	public sealed class Index : NamedSmoObject
	{
		public IndexKeyType IndexKeyType { get; internal set; }

		public SmoCollectionBase IndexedColumns { get; } = new SmoCollectionBase();
	}

	public sealed class IndexedColumn : NamedSmoObject
	{
	}

	public sealed class ForeignKey : NamedSmoObject
	{
		/// <summary>The key's object id, numbered through the database in the order of the description.</summary>
		public int ID { get; internal set; }

		public SmoCollectionBase Columns { get; } = new SmoCollectionBase();

		public string ReferencedTable { get; internal set; }

		public string ReferencedTableSchema { get; internal set; }

		/// <summary>The name of the referenced table's primary key; null when that table is not described.</summary>
		public string ReferencedKey
		{
			get
			{
				Table target = ((Database)Parent.Parent).Tables[ReferencedTable, ReferencedTableSchema];
				if (target != null)
					foreach (Index index in target.Indexes)
						if (index.IndexKeyType == IndexKeyType.DriPrimaryKey)
							return index.Name;
				return null;
			}
		}
	}

	public sealed class ForeignKeyColumn : NamedSmoObject
	{
		public string ReferencedColumn { get; internal set; }
	}

	public sealed class ExtendedProperty : NamedSmoObject
	{
		public object Value { get; internal set; }
	}

	public sealed class UserDefinedDataType : ScriptSchemaObjectBase
	{
		/// <summary>The base type's name, e.g. "nvarchar".</summary>
		public string SystemType { get; internal set; }

		internal int MaxLength, NumericPrecision, NumericScale;
	}

	public sealed class UserDefinedTableType : TableViewTableTypeBase
	{
	}

	public sealed class UserDefinedType : ScriptSchemaObjectBase
	{
	}
}
