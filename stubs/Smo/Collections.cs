// Stands in for SMO's collections (Microsoft.SqlServer.Management.Smo): the catalog objects of one
// owner, looked up by name (and schema) ignoring case, as on a server with the default collation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SqlServer.Management.Smo
{
	public class SmoCollectionBase : ICollection
	{
		/// <summary>
		/// Holds only the objects put into it, whereas SMO's collections fetch their objects from
		/// the server when they are first read.
		/// </summary>
		internal readonly List<NamedSmoObject> Items = new List<NamedSmoObject>();

		public int Count
		{
			get { return Items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		/// <summary>Whether an object of that name is in the collection (the default schema dbo for schema objects).</summary>
		public bool Contains(string name)
		{
			return Get(name) != null;
		}

		internal virtual NamedSmoObject Get(string name)
		{
			return Items.Find(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)Items).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}
	}

	/// <summary>Objects owned by a schema; a name given without a schema is looked up in dbo.</summary>
	public abstract class SchemaCollectionBase : SmoCollectionBase
	{
		internal const string DefaultSchema = "dbo";

		public bool Contains(string name, string schema)
		{
			return Get(name, schema) != null;
		}

		internal override NamedSmoObject Get(string name)
		{
			return Get(name, DefaultSchema);
		}

		internal ScriptSchemaObjectBase Get(string name, string schema)
		{
			return (ScriptSchemaObjectBase)Items.Find(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(((ScriptSchemaObjectBase)o).Schema, schema ?? DefaultSchema, StringComparison.OrdinalIgnoreCase));
		}
	}

	public sealed class DatabaseCollection : SmoCollectionBase
	{
		public Database this[string name] => (Database)Get(name);
	}

	public sealed class TableCollection : SchemaCollectionBase
	{
		public Table this[string name, string schema] => (Table)Get(name, schema);
	}

	public sealed class ViewCollection : SchemaCollectionBase
	{
		public View this[string name, string schema] => (View)Get(name, schema);
	}

	public sealed class StoredProcedureCollection : SchemaCollectionBase
	{
		public StoredProcedure this[string name, string schema] => (StoredProcedure)Get(name, schema);
	}

	public sealed class UserDefinedDataTypeCollection : SchemaCollectionBase
	{
		public UserDefinedDataType this[string name] => (UserDefinedDataType)Get(name);
		public UserDefinedDataType this[string name, string schema] => (UserDefinedDataType)Get(name, schema);
	}

	public sealed class UserDefinedTableTypeCollection : SchemaCollectionBase
	{
		public UserDefinedTableType this[string name] => (UserDefinedTableType)Get(name);
		public UserDefinedTableType this[string name, string schema] => (UserDefinedTableType)Get(name, schema);
	}

	public sealed class UserDefinedTypeCollection : SchemaCollectionBase
	{
		public UserDefinedType this[string name] => (UserDefinedType)Get(name);
		public UserDefinedType this[string name, string schema] => (UserDefinedType)Get(name, schema);
	}

	public sealed class ColumnCollection : SmoCollectionBase
	{
		public Column this[string name] => (Column)Get(name);
	}

	/// <summary>
	/// SMO's parameter collection can be indexed by name and by position, but this stub has neither
	/// indexer, so its parameters can only be reached by enumerating it.
	/// </summary>
	public sealed class StoredProcedureParameterCollection : SmoCollectionBase
	{
	}

	public sealed class ExtendedPropertyCollection : SmoCollectionBase
	{
		public ExtendedProperty this[string name] => (ExtendedProperty)Get(name);
	}
}
